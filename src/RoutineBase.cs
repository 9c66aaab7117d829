using UnityEngine;

/// <summary>
/// Runs one named coroutine at a time; subclasses provide each step as an IEnumerator method named
/// "routine_" plus the step name.
/// </summary>
public class RoutineBase : MonoBehaviour
{
    protected string prevRoutine { get; private set; }
    protected string nowRoutine { get; private set; }

    public virtual void runRoutine(string routine_name)
    {
        // Calls the endRoutine hook, then stops the step that was running before starting the new
        // one, which is looked up by name.
        endRoutine();
        prevRoutine = nowRoutine;
        base.StopCoroutine("routine_" + prevRoutine);
        nowRoutine = routine_name;
        base.StartCoroutine("routine_" + routine_name);
    }

    public virtual void endRoutine() {}
}
