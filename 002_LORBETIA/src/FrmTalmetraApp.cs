using DevExpress.XtraEditors;

namespace LORBETIA
{
    public class FrmTalmetraApp : XtraForm
    {
    }
}
