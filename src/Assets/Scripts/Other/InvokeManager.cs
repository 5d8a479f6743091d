/*
 * Static timer list that runs actions after a delay and can repeat them, driven by whoever calls
 * update with the frame's delta time. An entry may carry an owner. If that owner is a destroyed
 * Unity object, the entry is cancelled without running, and all entries of one owner can be
 * cancelled together.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class InvokeManager
{
    class InvokeEntry
    {
        public object owner;
        public Action action;
        public float time;
        public float repeatRate;
        public bool isCancel;
    }

    private static List<InvokeEntry> entryList = new List<InvokeEntry>();

    public static void invoke(object owner, Action action, float time, float repeatRate)
    {
        InvokeEntry entry = new InvokeEntry();
        entry.owner = owner;
        entry.action = action;
        entry.time = time;
        entry.repeatRate = repeatRate;
        entryList.Add(entry);
    }

    public static void invoke(Action action, float time, float repeatRate = 0)
    {
        invoke(null, action, time, repeatRate);
    }

    public static bool isInvoking(Action action)
    {
        return entryList.Exists(e => e.action == action);
    }

    public static void cancelInvoke(Action action)
    {
        cancel(e => e.action == action);
    }

    public static void cancelInvoke(object owner)
    {
        cancel(e => e.owner == owner);
    }

    private static void cancel(Predicate<InvokeEntry> match)
    {
        // Sets each entry's flag to the match result and removes the matches. The flag lets update
        // skip entries that were cancelled earlier in the same pass.
        entryList.RemoveAll(e => e.isCancel = match(e));
    }

    public static void update(float deltaTime)
    {
        // Iterates over a copy, so actions may add or cancel entries during the loop.
        foreach (InvokeEntry entry in entryList.ToArray())
        {
            if (entry.isCancel)
            {
                continue;
            }
            entry.time -= deltaTime;
            if (entry.time > 0)
            {
                continue;
            }
            bool isAlive = !(entry.owner is UnityEngine.Object) || (UnityEngine.Object)entry.owner;
            if (entry.repeatRate > 0 && isAlive)
            {
                // Adding rather than resetting keeps the schedule, e.g. time -0.1 with rate 1
                // becomes 0.9. An entry runs at most once per update, even after a long frame.
                entry.time += entry.repeatRate;
            }
            else
            {
                // Removed before the action runs, so an action that schedules itself again creates
                // a fresh entry.
                cancel(e => e == entry);
            }
            if (isAlive)
            {
                entry.action();
            }
        }
    }

    public static int getInvokeEntryCount()
    {
        return entryList.Count;
    }

    public static string getInvokeEntrysInfo()
    {
        StringBuilder builder = new StringBuilder();
        foreach (InvokeEntry entry in entryList)
        {
            builder.AppendLine(string.Format("{0} {1}.{2} {3:0.00} {4}", entry.owner, entry.action.Method.DeclaringType, entry.action.Method.Name, entry.time, entry.repeatRate));
        }
        return builder.ToString();
    }
}
