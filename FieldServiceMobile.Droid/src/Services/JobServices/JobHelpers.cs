/*
 * Extension methods on Context build JobScheduler JobInfo builders for the three job services,
 * each with its own fixed job id. The builder still has to be built and scheduled by the caller.
 * The ids keep the three jobs apart, because scheduling a job with an id already in use replaces
 * the pending job.
 */
using Android.Content;
using Android.App.Job;
using Java.Lang;

namespace FieldServiceMobile.Droid.Services.JobServices
{
	public static class JobHelpers
    {
		public static readonly int JobId = 110;
        public static readonly int JobIdIniciar = 111;
        public static readonly int JobIdImpedimento = 112;
        public static readonly string FieldJobValueKey = "field_value";
        /// <summary>
        /// FieldJobActionKey is used as the broadcast intent action and FieldJobResultKey as the
        /// extra key in JobServiceField; changing either breaks any receiver matching them.
        /// </summary>
        public static readonly string FieldJobResultKey = "field_result";
        public static readonly string FieldJobActionKey = "field_job_action";

        public static JobInfo.Builder CreateJobField(this Context context)
        {
            var componentName = GetComponentNameForJob<JobServiceField>(context);
            return new JobInfo.Builder(JobId, componentName);
        }
        public static JobInfo.Builder CreateJobFieldIniciar(this Context context)
        {
            var componentName = GetComponentNameForJobIniciar<JobServiceIniciarTarea>(context);
            return new JobInfo.Builder(JobIdIniciar, componentName);
        }
        public static JobInfo.Builder CreateJobFieldImpedimento(this Context context)
        {
            var componentName = GetComponentNameForJobImpedimento<JobServiceImpedimento>(context);
            return new JobInfo.Builder(JobIdImpedimento, componentName);
        }
        public static ComponentName GetComponentNameForJob<T>(this Context context) where T : JobService
        {
            // Class.FromType maps the managed type to its Java class, which the scheduler needs in
            // order to find the service registered for it.
            var javaClass = Class.FromType(typeof(T));
            return new ComponentName(context, javaClass);
        }
        public static ComponentName GetComponentNameForJobIniciar<T>(this Context context) where T : JobService
        {
            var javaClass = Class.FromType(typeof(T));
            return new ComponentName(context, javaClass);
        }
        public static ComponentName GetComponentNameForJobImpedimento<T>(this Context context) where T : JobService
        {
            var javaClass = Class.FromType(typeof(T));
            return new ComponentName(context, javaClass);
        }
    }
}
