// Stand-in for the await helper that Unity projects add so that a coroutine can be awaited: awaiting an
// IEnumerator runs it as a coroutine, honouring WaitForSeconds, and resumes on the main thread.
using System.Collections;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine.LowLevel;

public static class IEnumeratorAwaitExtensions
{
    public static TaskAwaiter GetAwaiter(this IEnumerator coroutine)
    {
        var finished = new TaskCompletionSource<bool>();
        PlayerLoop.StartCoroutine(coroutine, () => finished.SetResult(true));
        return ((Task)finished.Task).GetAwaiter();
    }
}
