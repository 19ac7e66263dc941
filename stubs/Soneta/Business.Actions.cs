// Stand-in for enova365 (Soneta), which cannot be had here: the attributes that register an add-in's workers and actions.
using System;

namespace Soneta.Business
{
    public enum ActionIcon { Export, Synchronize, Excel, Up }

    [Flags]
    public enum ActionMode { SingleSession = 1, ReadOnlySession = 2, Progress = 4, Immediate = 8 }

    public enum ActionTarget { Menu, ToolbarWithText }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string path) { Path = path; }
        public string Path { get; }
        public string Description { get; set; }
        public int Priority { get; set; }
        public ActionIcon Icon { get; set; }
        public ActionMode Mode { get; set; }
        public ActionTarget Target { get; set; }
    }

    // a property the host fills before it calls an action (the action's parameters)
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class ContextAttribute : Attribute { }

    // [assembly: Worker(typeof(TheWorker), typeof(TheListItIsOn))]
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class WorkerAttribute : Attribute
    {
        /// <summary>
        /// dataType is dropped here, while enova keeps it to attach the worker.
        /// </summary>
        public WorkerAttribute(Type workerType, Type dataType) { WorkerType = workerType; }
        public Type WorkerType { get; }
    }
}
