using System;
using System.Windows.Threading;

namespace QUARATOR.Core.Extensions
{
    /// <summary>
    /// Методы расширения для <see cref="DispatcherObject"/>
    /// </summary>
    public static class DispatcherObjectExtensions
    {
        /// <summary>
        /// Выполняет метод <paramref name="action"/> используя <paramref name="dispatcherObject"/>, когда "обработчик" будет в состоянии "свободен"
        /// </summary>
        /// <param name="dispatcherObject">объект, чей обработчик используется</param>
        /// <param name="action">выполняемый метод</param>
        public static void DispatchWhenIdle(this DispatcherObject dispatcherObject, Action action)
        {
            // Returns at once; the action runs later on the dispatcher thread at ApplicationIdle
            // priority.
            dispatcherObject.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ApplicationIdle, action);
        }

        /// <summary>
        /// Выполняет обработку сообщений для обработчика
        /// </summary>
        /// <param name="dispatcherObject">обработчик</param>
        public static void DoEvents(this Dispatcher dispatcherObject)
        {
            // Pumps pending work up to Background priority in a nested frame, which ExitFrames
            // ends.
            try
            {
                if (g_DisableProcessingCount == null)
                {
                    Type dispatcherType = typeof(Dispatcher);
                    // The field is looked up by reflection once and cached for later calls.
                    g_DisableProcessingCount = dispatcherType.GetField("_disableProcessingCount",
                        System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                }
                int disableProcessingCount = Convert.ToInt32(g_DisableProcessingCount.GetValue(dispatcherObject));
                // A nested frame cannot be pushed while processing is disabled, so the call only
                // yields the thread in that case.
                if (disableProcessingCount == 0)
                {
                    DispatcherFrame frame = new DispatcherFrame();
                    dispatcherObject.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrames), frame);
                    Dispatcher.PushFrame(frame);
                }
                else
                    System.Threading.Thread.Sleep(0);
            }
            catch (InvalidOperationException)
            {
                System.Threading.Thread.Sleep(10);
            }
        }

        private static System.Reflection.FieldInfo g_DisableProcessingCount;

        //This method can be passed in as a parameter to a DispatcherOperation Callback - it causes the looping frame to exit.
        private static object ExitFrames(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null; // return null to end the DispatcherOperation
        }
    }
}
