using System.Windows.Forms.Design;

namespace DalteRia;
/// <summary>
/// The property grid's "…" editor for a folder path: the folder dialog of FolderNameEditor.
/// </summary>
public class FolderBrowserEditor : FolderNameEditor
{
}
