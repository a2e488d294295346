using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Zenmevel.Core.Utils
{
    internal static class TaskSchedulers
    {
        /// <summary>One STA thread for shell (COM) calls, which need an apartment of their own.</summary>
        public static TaskScheduler ShellScheduler { get; } = new StaTaskScheduler();

        private sealed class StaTaskScheduler : TaskScheduler
        {
            private readonly BlockingCollection<Task> tasks = new BlockingCollection<Task>();

            public StaTaskScheduler()
            {
                var thread = new Thread(() =>
                {
                    foreach (var task in tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                }) { IsBackground = true, Name = "ShellScheduler" };
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

            public override int MaximumConcurrencyLevel => 1;

            protected override void QueueTask(Task task) => tasks.Add(task);

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) =>
                Thread.CurrentThread.GetApartmentState() == ApartmentState.STA && Thread.CurrentThread.Name == "ShellScheduler" && TryExecuteTask(task);

            protected override IEnumerable<Task> GetScheduledTasks() => tasks.ToArray();
        }
    }
}
