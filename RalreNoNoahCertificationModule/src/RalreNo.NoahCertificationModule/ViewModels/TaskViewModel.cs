/*
 * Wraps a Task so a view can bind to its state: the status properties read the task directly. When
 * the task is still running at construction, ExecuteTaskAsync is started without awaiting it. That
 * method waits for the task, logs any exception it throws, and raises change notices for the
 * status properties that changed. The generic subclass also exposes the result, and announces it
 * only on success.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace RalreNo.NoahCertificationModule.ViewModels
{
    public class TaskViewModel<TResult> : TaskViewModel
    {
        private readonly Task<TResult> _task;

        public TResult Result
        {
            // Reading Task.Result is limited to tasks that ran to completion, so it never blocks
            // or throws here; other states return default.
            get { return (IsSuccessful) ? _task.Result : default(TResult); }
        }

        public TaskViewModel(Task<TResult> task)
            : base(task)
        {
            _task = task;
        }

        public TaskViewModel(Task<TResult> task, string description)
            : base(task, description)
        {
            _task = task;
        }

        protected override async Task ExecuteTaskAsync(Task task)
        {
            await base.ExecuteTaskAsync(task);

            if (IsSuccessful)
            {
                // Raised after the base notices, so a binding that reads Result sees a finished
                // task.
                NotifyPropertyChanged(nameof(Result));
            }
        }
    }

    public class TaskViewModel : ViewModel
    {
        private readonly Task _task;

        public string Description { get; }

        public AggregateException Exception
        {
            get { return _task.Exception; }
        }

        public bool IsCanceled
        {
            get { return _task.IsCanceled; }
        }

        public bool IsCompleted
        {
            get { return _task.IsCompleted; }
        }

        public bool IsFaulted
        {
            get { return _task.IsFaulted; }
        }

        public bool IsRunning
        {
            get { return !IsCompleted; }
        }

        public bool IsSuccessful
        {
            get { return _task.Status == TaskStatus.RanToCompletion; }
        }

        public TaskViewModel(Task task)
        {
            _task = task ?? throw new ArgumentNullException(nameof(task));

            // A task that is already finished needs no notices, because every getter reads the
            // task itself.
            if (!task.IsCompleted)
            {
                ExecuteTaskAsync(task);
            }
        }

        public TaskViewModel(Task task, string description)
            : this(task)
        {
            // Only this constructor sets Description, turning null into an empty string; the
            // one-argument constructor leaves it null.
            Description = description ?? string.Empty;
        }

        protected virtual async Task ExecuteTaskAsync(Task task)
        {
            try
            {
                await task;
            }
            catch (Exception e)
            {
                // The exception is only logged. The task keeps its faulted or canceled state,
                // which the properties below report.
                Trace.TraceError(e.Message);
            }

            NotifyPropertyChanged(nameof(IsCompleted));
            NotifyPropertyChanged(nameof(IsRunning));

            // Exactly one outcome notice follows: canceled, faulted together with its exception,
            // or successful.
            if (_task.IsCanceled)
            {
                NotifyPropertyChanged(nameof(IsCanceled));
            }
            else if (_task.IsFaulted)
            {
                NotifyPropertyChanged(nameof(IsFaulted));
                NotifyPropertyChanged(nameof(Exception));
            }
            else
            {
                NotifyPropertyChanged(nameof(IsSuccessful));
            }
        }
    }
}
