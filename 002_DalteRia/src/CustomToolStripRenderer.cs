namespace DalteRia {
    /// <summary>
    /// Flat tool strip look: no background or border, thick dark blue separators, and a light pink
    /// fill on hovered buttons.
    /// </summary>
    public class CustomToolStripRenderer : ToolStripProfessionalRenderer {
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
            // Separator graphics are relative to the item, like the button background below.
            using (Pen pen = new Pen(Color.DarkBlue, 2)) {
                e.Graphics.DrawLine(pen, 0, e.Item.Height / 2,
                    e.Item.Width, e.Item.Height / 2);
            }
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
            // Don't draw anything for the background
        }
        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
            // Don't draw anything for the border
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
            // Check if the button is being hovered over
            if (e.Item.Selected) {
                using (SolidBrush brush = new SolidBrush(Color.LightPink)) {
                    // The fill starts at Point.Empty because button background graphics are
                    // relative to the item, so this covers the whole button.
                    e.Graphics.FillRectangle(brush, new Rectangle(Point.Empty, e.Item.Size));
                }
            } else {
                // Buttons that are not hovered keep the default professional rendering.
                base.OnRenderButtonBackground(e);
            }
        }
    }
}
