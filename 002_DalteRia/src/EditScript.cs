namespace DalteRia;
/// <summary>
/// Dialog that shows an import script for editing; Script holds the text as it stands when OK is
/// pressed.
/// </summary>
public class EditScript : Form
{
    private readonly TextBox textBoxScript;

    public string? Script => textBoxScript.Text;

    public EditScript(string script)
    {
        Text = "Edit script";
        StartPosition = FormStartPosition.CenterParent;
        ClientSize = new Size(800, 600);
        MinimizeBox = false;

        // AcceptsReturn and AcceptsTab keep Enter and Tab as text in the script instead of moving
        // focus. With WordWrap off, each script line stays one line.
        textBoxScript = new TextBox
        {
            Multiline = true,
            ScrollBars = ScrollBars.Both,
            WordWrap = false,
            AcceptsReturn = true,
            AcceptsTab = true,
            Font = new Font("Consolas", 10),
            Text = script,
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
            Bounds = new Rectangle(10, 10, 780, 545)
        };
        var buttonOK = new Button { Text = "OK", DialogResult = DialogResult.OK, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Bounds = new Rectangle(634, 565, 75, 23) };
        var buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Anchor = AnchorStyles.Bottom | AnchorStyles.Right, Bounds = new Rectangle(715, 565, 75, 23) };
        Controls.AddRange(new Control[] { textBoxScript, buttonOK, buttonCancel });
        // Esc closes the dialog as Cancel. OK closes it through its DialogResult, since no
        // AcceptButton is set, so Enter stays a newline.
        CancelButton = buttonCancel;
    }
}
