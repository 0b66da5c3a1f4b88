using EvbeLio;
using UnityEngine;

/// Extension for gameObject simple actions processing
public static class EvbeLioHelper
{
    /// Make an action to target and process it until it done or canceled.
    public static EvbeLioComponent RunAction(this GameObject gobj, Action action)
    {
        if (gobj == null)
        {
            return null;
        }

        // Each call adds its own component, so one object can run several actions at once.
        EvbeLioComponent comp = gobj.AddComponent<EvbeLioComponent>();
        comp.action = action;

        // Processing with zero delta applies the starting state in this call rather than on the
        // next frame. A zero-duration action completes here.
        action.reinit(gobj);
        action.process(gobj, 0.0f, true);

        return comp;
    }

    /// Shortcut 'RunAction' to delay action and make further action.
    public static EvbeLioComponent RunActionDelay(this GameObject gobj, float delay, Action action)
    {
        return gobj.RunAction(new Sequence(new Delay(delay), action));
    }

    /// Stops all instances of action
    public static void StopAction(this GameObject gobj, Action action)
    {
        if (gobj == null)
        {
            return;
        }

        EvbeLioComponent[] actions = gobj.GetComponents<EvbeLioComponent>();
        for (int i = 0; i < actions.Length; i++)
        {
            // Instances are compared by reference, and every component holding this instance is
            // removed.
            if (actions[i].action == action)
            {
                GSUtils.DestroyObject(actions[i], false);
            }
        }
    }

    /// Stop all actions by type
    public static void StopActions<T>(this GameObject gobj)
    {
        if (gobj == null)
        {
            return;
        }

        EvbeLioComponent[] actions = gobj.GetComponents<EvbeLioComponent>();
        for (int i = 0; i < actions.Length; i++)
        {
            // The type must match exactly, so actions of types derived from T keep running.
            if (actions[i].action.GetType() ==  typeof(T))
            {
                GSUtils.DestroyObject(actions[i], false);
            }
        }
    }

    /// Stop all running actions
    public static void StopAllActions(this GameObject gobj)
    {
        if (gobj == null)
        {
            return;
        }

        EvbeLioComponent[] actions = gobj.GetComponents<EvbeLioComponent>();
        for (int i = 0; i < actions.Length; i++)
        {
            GSUtils.DestroyObject(actions[i], false);
        }
    }
}
