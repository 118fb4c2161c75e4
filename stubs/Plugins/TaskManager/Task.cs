// Stand-in for the TaskManager coroutine library as vendored by SoltaVex (SoltaVex.ThirdParty.TaskManager): a handle on one task, started at once unless asked otherwise.
using System.Collections;

namespace SoltaVex.ThirdParty.TaskManager
{
    public class Task
    {
        private readonly TaskManager.TaskState _task;

        public delegate void FinishedHandler(bool manual);

        /// <summary>Raised when the task ends; manual is true when Stop() ended it.</summary>
        public event FinishedHandler Finished;

        public Task(IEnumerator coroutine, bool autoStart = true)
        {
            _task = TaskManager.CreateTask(coroutine);
            _task.Finished += TaskFinished;
            if (autoStart)
            {
                Start();
            }
        }

        public bool Running { get { return _task.Running; } }
        public bool Paused { get { return _task.Paused; } }

        public void Start()
        {
            _task.Start();
        }

        public void Stop()
        {
            _task.Stop();
        }

        public void Pause()
        {
            _task.Pause();
        }

        public void Unpause()
        {
            _task.Unpause();
        }

        private void TaskFinished(bool manual)
        {
            FinishedHandler handler = Finished;
            if (handler != null)
            {
                handler(manual);
            }
        }
    }
}
