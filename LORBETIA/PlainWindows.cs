using DevExpress.XtraEditors;

namespace LORBETIA
{
    // Main opens these only for other values of AppDeviceVersiyon, and nothing says what they hold.

    public class FrmEtorApp : XtraForm
    {
    }

    public class FrmSelectDeviceType3 : XtraForm
    {
    }

    public class FrmSelectDeviceType5 : XtraForm
    {
    }

    public class FrmSelectDeviceType6 : XtraForm
    {
    }

    public class FrmSelectDeviceType7 : XtraForm
    {
    }
}
