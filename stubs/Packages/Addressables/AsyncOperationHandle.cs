// Stand-in for UnityEngine.ResourceManagement.AsyncOperations (Addressables package): the handle of
// a load, its status, result and Completed event; usable as `yield return handle` in a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    // The shared state behind every copy of a handle.
    internal abstract class AddressablesOperation
    {
        readonly List<Action<AsyncOperationHandle>> _completed = new List<Action<AsyncOperationHandle>>();
        internal AsyncOperationStatus Status = AsyncOperationStatus.None;
        internal bool IsDone => Status != AsyncOperationStatus.None;
        internal abstract object ResultObject { get; }

        protected void FireAll()
        {
            var handlers = _completed.ToArray();
            _completed.Clear();
            foreach (var h in handlers) Fire(h);
        }

        internal void AddCompleted(Action<AsyncOperationHandle> handler)
        {
            if (handler == null) return;
            if (IsDone) Fire(handler);
            else _completed.Add(handler);
        }

        internal void RemoveCompleted(Action<AsyncOperationHandle> handler) => _completed.Remove(handler);

        void Fire(Action<AsyncOperationHandle> handler)
        {
            var handle = new AsyncOperationHandle(this);
            EngineLoop.Guard(() => handler(handle));
        }
    }

    internal sealed class AddressablesOperation<TObject> : AddressablesOperation
    {
        readonly List<Action<AsyncOperationHandle<TObject>>> _completed = new List<Action<AsyncOperationHandle<TObject>>>();
        internal TObject Result;
        internal override object ResultObject => Result;

        internal void Finish(AsyncOperationStatus status, TObject result)
        {
            if (IsDone) return;
            Result = result;
            Status = status;
            var handlers = _completed.ToArray();
            _completed.Clear();
            foreach (var h in handlers) Fire(h);
            FireAll();
        }

        internal void AddCompleted(Action<AsyncOperationHandle<TObject>> handler)
        {
            if (handler == null) return;
            if (IsDone) Fire(handler);
            else _completed.Add(handler);
        }

        internal void RemoveCompleted(Action<AsyncOperationHandle<TObject>> handler) => _completed.Remove(handler);

        void Fire(Action<AsyncOperationHandle<TObject>> handler)
        {
            var handle = new AsyncOperationHandle<TObject>(this);
            EngineLoop.Guard(() => handler(handle));
        }
    }

    /// <summary>
    /// Unlike the Addressables handle, this one has no IsValid, PercentComplete or
    /// OperationException members.
    /// </summary>
    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        readonly AddressablesOperation<TObject> _op;

        internal AsyncOperationHandle(AddressablesOperation<TObject> op) { _op = op; }

        AddressablesOperation<TObject> Op => _op ?? throw new Exception("Attempting to use an invalid operation handle");

        public TObject Result => Op.Result;
        public AsyncOperationStatus Status => Op.Status;
        public bool IsDone => Op.IsDone;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => Op.AddCompleted(value);
            remove => Op.RemoveCompleted(value);
        }

        // Every load of this stand-in finishes inside the call that starts it, so there is nothing to wait for.
        public TObject WaitForCompletion() => Op.Result;

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle._op);

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        readonly AddressablesOperation _op;

        internal AsyncOperationHandle(AddressablesOperation op) { _op = op; }

        AddressablesOperation Op => _op ?? throw new Exception("Attempting to use an invalid operation handle");

        public object Result => Op.ResultObject;
        public AsyncOperationStatus Status => Op.Status;
        public bool IsDone => Op.IsDone;

        public event Action<AsyncOperationHandle> Completed
        {
            add => Op.AddCompleted(value);
            remove => Op.RemoveCompleted(value);
        }

        public object WaitForCompletion() => Op.ResultObject;

        object IEnumerator.Current => null;
        bool IEnumerator.MoveNext() => !IsDone;
        void IEnumerator.Reset() { }
    }
}
