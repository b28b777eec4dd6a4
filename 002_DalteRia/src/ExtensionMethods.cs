/*
 * Sets a DataGridView's non-public DoubleBuffered property through reflection, so grid double
 * buffering can be switched; nothing happens if it is absent.
 */
using System.Reflection;


namespace DalteRia {
    public static class ExtensionMethods {
        public static void DoubleBuffered(this DataGridView dgv, bool setting) {
            Type dgvType = dgv.GetType();
            PropertyInfo pi = dgvType.GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic); // pi null if invalid Property
            pi?.SetValue(dgv, setting, null);
        }
    }
}
