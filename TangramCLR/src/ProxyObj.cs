/*
 * Hands a new TangramProxy to native code by storing it as the target of the GCHandle read at byte
 * offset 56 of Module1.g_pTangramCLRProxy, then returns that pointer value.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace TangramCLR
{
    public class ProxyObj
    {
        public static int InitTangram(string pwzArgument)
        {
            TangramProxy pTangram = new TangramProxy();
            {
                GCHandle h = (GCHandle)Marshal.ReadIntPtr(Module1.g_pTangramCLRProxy, 56);
                h.Target = pTangram;
            }
            return Module1.g_pTangramCLRProxy;
        }
    }
}
