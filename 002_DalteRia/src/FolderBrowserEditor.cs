using System.ComponentModel;
using System.Windows.Forms.Design;

namespace DalteRia;
/// <summary>
/// The property grid's "…" editor for a folder path: a modal FolderNameEditor that shows the
/// FolderBrowserDialog, which Windows and Mono both have, starting at the current path.
/// </summary>
public class FolderBrowserEditor : FolderNameEditor
{
    public override object? EditValue(ITypeDescriptorContext? context, IServiceProvider? provider, object? value)
    {
        using var dialog = new FolderBrowserDialog { SelectedPath = value as string ?? "" };
        return dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : value;
    }
}
