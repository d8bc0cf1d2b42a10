using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Views.Animations;
using System;
using Android.Content;
using Android.Support.V4.Widget;
using System.Threading.Tasks;

namespace FieldServiceMobile.Droid
{
    /// <summary>
    /// Launcher entry point. Orientation and screen-size changes are handled in place, so rotating
    /// during the splash does not recreate the activity or rerun OnCreate.
    /// </summary>
    [Activity(Label = "FieldServices", Icon = "@drawable/logo_fcs", Theme = "@style/MyParameter", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]

    public class SplashScreen : Activity
    {
        #region Atributos
        LinearLayout LinearId;
        ImageView imageView;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // The layout must contain LinearProgreso and imageView1, or the lookups below return
            // null.
            SetContentView(Resource.Layout.activity_splashscreen);
            LinearId = FindViewById<LinearLayout>(Resource.Id.LinearProgreso);
            imageView = FindViewById<ImageView>(Resource.Id.imageView1);

            //Simular transicion de la imagen, efecto bandeo
            Animation animation = new ScaleAnimation(1f, 1f, 0f, 1f, 0f, 1f);
            animation.FillAfter = true;              //Dejar que su estado final el cuadro de animaciones
            animation.Duration = 2000;               //Times = milisegundos
            // The scale runs on Y from 0 to 1, pivoting at the top edge, so the panel grows
            // downward over 2000 ms. FillAfter keeps it at full size after the animation ends.
            LinearId.Animation = animation;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume; the splash finishes once MainActivity starts, so back from
            // there leaves the app instead of returning here.
            Task startupWork = new Task(() => { SimulateStartup(); });
            startupWork.Start();
        }

        async void SimulateStartup()
        {
            // 3000 ms is longer than the 2000 ms animation, so the animation finishes before
            // navigation.
            await Task.Delay(3000); // Simulate a bit of startup work.

            this.StartActivity(new Android.Content.Intent(Android.App.Application.Context, typeof(MainActivity)));
            // Passing 0 and 0 turns off the transition animation into MainActivity.
            OverridePendingTransition(0, 0);
            Finish();
        }

    }
}
