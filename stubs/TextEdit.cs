// Stand-in for DevExpress.XtraEditors.TextEdit, which no registry here serves: a plain
// WinForms text box, so that TextEditZALRORIO builds and runs. It is not DevExpress's control.
namespace DevExpress.XtraEditors {

    public class TextEdit : System.Windows.Forms.TextBox {
    }
}
