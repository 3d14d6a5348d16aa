/*
 * Runs a delegate on the thread pool through Task.Run. The ToTask forms return that task directly,
 * while the ToTaskAsync forms await it inside an async method. Either way, an exception from the
 * delegate surfaces when the returned task is awaited.
 */
using System;
using System.Threading.Tasks;


namespace Qualatra.Core.Extensions
{
	public static class TasksExtension
    {
        public static Task ToTask(Action action)
        {
            return Task.Run(() => { action(); });
        }

        public static Task<T> ToTask<T>(Func<T> function)
        {
            return Task.Run(() => function());
        }

        public static async Task ToTaskAsync(Action action)
        {
            await Task.Run(() => { action(); });
        }

        public static async Task<T> ToTaskAsync<T>(Func<T> function)
        {
            return await Task.Run(async () => await Task.Run(() => function()));
        }
    }
}
