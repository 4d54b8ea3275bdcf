// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime (part of the AutoCAD stand-in in stubs/):
// command and extension attributes, RXObject/RXClass and AutoCAD's exception, from the plug-in's calls.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.Runtime
{
    [Flags]
    public enum CommandFlags { Modal = 0, UsePickSet = 2, Redraw = 4 }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string groupName, string globalName, CommandFlags flags)
        {
            GroupName = groupName; GlobalName = globalName; Flags = flags;
        }
        public string GroupName { get; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ExtensionApplicationAttribute : Attribute
    {
        public ExtensionApplicationAttribute(Type type) { Type = type; }
        public Type Type { get; }
    }

    /// <summary>
    /// These numeric values are not AutoCAD's; only the names match, so compare statuses by name
    /// and not by number.
    /// </summary>
    public enum ErrorStatus { NullObjectId = 1, WasErased, NotTopTransaction, NoActiveTransactions, NoTransactionRunning, KeyNotFound, DuplicateKey, NullExtents }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus status) : base("e" + status) { ErrorStatus = status; }
        public ErrorStatus ErrorStatus { get; }
    }

    /// <summary>Base of every wrapped object. Dispose is harmless: the object stays usable, as the plug-in expects.</summary>
    public class DisposableWrapper : IDisposable
    {
        public void Dispose() => DisposeCore();
        protected virtual void DisposeCore() { }
    }

    public class RXObject : DisposableWrapper
    {
        public static RXClass GetClass(Type type) => RXClass.Of(type);
    }

    public sealed class RXClass
    {
        private static readonly Dictionary<Type, RXClass> classes = new Dictionary<Type, RXClass>();
        private RXClass(Type type) { Type = type; }
        public Type Type { get; }
        internal static RXClass Of(Type type)
        {
            if (!classes.TryGetValue(type, out RXClass c)) classes[type] = c = new RXClass(type);
            return c;
        }
    }
}
