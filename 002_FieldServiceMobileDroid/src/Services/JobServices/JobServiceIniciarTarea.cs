using Android.App;
using Android.App.Job;

namespace FieldServiceMobile.Droid.Services.JobServices
{
    [Service(Name = "com.fieldservice.JobServiceIniciarTarea", Permission = "android.permission.BIND_JOB_SERVICE")]
    public class JobServiceIniciarTarea : JobService
    {
        public override bool OnStartJob(JobParameters @params)
        {
            JobFinished(@params, false);
            return false;
        }

        public override bool OnStopJob(JobParameters @params)
        {
            return false;
        }
    }
}
