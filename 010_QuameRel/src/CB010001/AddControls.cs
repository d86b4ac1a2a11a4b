namespace CB010001 {

    using QuameRel.Forms;

    public partial class AddControl : System.Windows.Forms.UserControl {
    }
}
