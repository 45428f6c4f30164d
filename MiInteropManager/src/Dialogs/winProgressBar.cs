using System;
using System.Windows;

namespace TeltaTro.MelsaNex.Dialogs
{
    /// <summary>
    /// The progress window of work that only starts an asynchronous task and uses the window
    /// itself: the work runs on the window's thread, and the window stays open until the task's
    /// callback sets TaskCompleted and closes it (at once when the work started no task).
    /// </summary>
    public class winProgressBar : winSynchronizedProgressBar
    {
        public winProgressBar(IBackgroundWork backgroundWork)
            : base(backgroundWork)
        {
        }

        public bool TaskCompleted { get; set; }

        protected override void StartWork()
        {
            bool started = false;
            try
            {
                started = BackgroundWork.DoWork();
            }
            catch (Exception ex)
            {
                // Shown as the synchronized window shows a failure of its work.
                MessageBox.Show(ex.Message);
            }
            if (!started && !TaskCompleted)
            {
                TaskCompleted = true;
                Close();
            }
        }

        protected override bool CanClose
        {
            get { return TaskCompleted; }
        }
    }
}
