/*
 * Event data for a parameter prompt: the handler shows UserInputInfo and answers by setting a
 * result on TaskCompletionSource, which the requesting call awaits.
 */
using Telvonex.Osc.Data;

using System;
using System.Threading.Tasks;

namespace Telvonex.Osc.Api
{
    public class UserInputNeededEventArgs : EventArgs
    {
        public TaskCompletionSource<object> TaskCompletionSource { get; }

        public UserInputNeededEventArgs(UserInputInfo userInputInfo)
        {
            TaskCompletionSource = new TaskCompletionSource<object>();
            UserInputInfo = userInputInfo;
        }

        public UserInputInfo UserInputInfo { get; }
    }
}
