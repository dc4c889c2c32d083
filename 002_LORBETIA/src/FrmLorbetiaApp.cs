using DevExpress.XtraEditors;

namespace LORBETIA
{
    public class FrmLorbetiaApp : XtraForm
    {
    }
}
