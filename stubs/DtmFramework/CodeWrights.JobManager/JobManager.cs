// Stand-in for the CodeWrights job manager (missing framework): runs queued jobs off the calling
// thread on the thread pool.
using System.Threading;

namespace CodeWrights.JobManager
{
    public delegate bool delAsyncJobExecute(clsAsyncJob job, bool bSynchronous);

    public class clsAsyncJob
    {
        public clsAsyncJob(int id, string name, delAsyncJobExecute executor)
        {
            Id = id;
            Name = name;
            Executor = executor;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public delAsyncJobExecute Executor { get; private set; }
    }

    public class clsJobManager
    {
        /// <summary>
        /// Runs the job's delegate on a pool thread; true when it was queued.
        /// </summary>
        public bool QueueJob(clsAsyncJob job)
        {
            if ((job == null) || (job.Executor == null))
            {
                return false;
            }
            return ThreadPool.QueueUserWorkItem(state => job.Executor(job, false));
        }
    }
}
