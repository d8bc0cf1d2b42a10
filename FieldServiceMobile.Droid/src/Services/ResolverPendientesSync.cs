/*
 * An Android service whose creation performs no work and which refuses binding by returning null
 * from OnBind.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace FieldServiceMobile.Droid.Services
{
    [Service]
    public class ResolverPendientesSync: Service
    {
        public override void OnCreate()
        {
        }


        public override IBinder OnBind(Intent intent)
        {
            return null;
        }
    }
}
