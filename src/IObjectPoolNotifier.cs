/*
 * Implemented by components of pooled objects that want to hear from their ObjectPool: each
 * hand-out (created is true only for a fresh instance) and each return, while still active.
 */
public interface IObjectPoolNotifier
{
    void OnCreatedOrDequeuedFromPool(bool created);
    void OnEnqueuedToPool();
}
