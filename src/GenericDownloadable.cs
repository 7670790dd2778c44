/*
 * Defines the download contract and a base class that turns State changes into callbacks.
 * Subclasses implement LoadAsync as a coroutine and report progress by assigning State. The
 * protected setter compares the new value with the previous one. It fires OnStartLoading on
 * entering LOADING and OnProgress on each repeated LOADING, and fires OnSuccess, OnError or
 * OnCanceled once on entering those states. INIT raises nothing. Callbacks receive the instance as
 * IStandardDownloadable, so listeners cast it to the concrete loader to read its result.
 */
using System.Collections;
using UnityEngine;

public enum DownloadableState
{
    INIT,
    LOADING,
    SUCCESS,
    FAILED,
    CANCELED
}

public interface IDownloadable
{
    float Progress { get; }
    DownloadableState State { get; }

    IEnumerator LoadAsync();
}

public interface IDownloadableWorkflow<T>
{
    System.Action<T> OnStartLoading { get; set; }
    System.Action<T> OnProgress { get; set; }
    System.Action<T> OnLoaded { get; set; }
    System.Action<T> OnSuccess { get; set; }
    System.Action<T> OnError { get; set; }
    System.Action<T> OnCanceled { get; set; }
}

public interface IStandardDownloadable : IDownloadable, IDownloadableWorkflow<IStandardDownloadable>
{
}

public abstract class GenericDownloadable<T> : IStandardDownloadable
{
    private DownloadableState _state;

    public System.Action<IStandardDownloadable> OnStartLoading { get; set; }
    public System.Action<IStandardDownloadable> OnProgress { get; set; }
    public System.Action<IStandardDownloadable> OnLoaded { get; set; }
    public System.Action<IStandardDownloadable> OnSuccess { get; set; }
    public System.Action<IStandardDownloadable> OnError { get; set; }
    public System.Action<IStandardDownloadable> OnCanceled { get; set; }

    public virtual float Progress { get; protected set; }
    public virtual DownloadableState State
    {
        get { return _state; }
        protected set
        {
            // The old value separates repeats from transitions. The download loops set LOADING
            // every frame, so the first frame raises OnStartLoading and each later frame raises
            // OnProgress.
            DownloadableState old = _state;
            
            _state = value;

            switch (_state)
            {
                // The new state is stored before any callback runs, so listeners that read State
                // already see it.
                case DownloadableState.LOADING:
                {
                    if (old == _state)
                    {
                        if (OnProgress != null)
                        {
                            OnProgress(this);
                        }
                    }
                    else if (OnStartLoading != null)
                    {
                        OnStartLoading(this);
                    }

                    break;
                }
                case DownloadableState.SUCCESS:
                {
                    if (old == _state)
                    {
                        break;
                    }

                    if (OnSuccess != null)
                    {
                        OnSuccess(this);
                    }

                    break;
                }
                case DownloadableState.FAILED:
                {
                    if (old == _state)
                    {
                        break;
                    }

                    if (OnError != null)
                    {
                        OnError(this);
                    }

                    break;
                }
                case DownloadableState.CANCELED:
                {
                    if (old != _state)
                    {
                        if (OnCanceled != null)
                        {
                            OnCanceled.Invoke(this);
                        }
                    }

                    break;
                }
            }
        }
    }

    protected GenericDownloadable()
    {
    }

    public abstract IEnumerator LoadAsync();
}
