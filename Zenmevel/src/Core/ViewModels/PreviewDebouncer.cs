namespace Zenmevel.Core.ViewModels;

using System;
using System.Windows.Threading;

/// <summary>
/// Coalesces rapid preview target changes into a single deferred apply, and skips
/// re-applying a target equal to the one that was applied last.
///
/// Two-phase duplicate filtering:
///
///   1. Slot 1 (pending): while the timer is running, a new target equal to the
///      pending value is ignored and the running timer keeps its schedule.
///
///   2. Slot 2 (lastFired): while the timer is idle, a new target equal to the
///      last applied value is ignored; a tick also never re-applies a value equal
///      to the last applied one.
///
/// A null target stops the timer and forgets both slots.
///
/// Thread affinity: all public methods (Schedule, Clear) and the internal Tick
/// handler must be invoked on the thread that owns the timer's dispatcher. The
/// slot fields below are plain field assignments without locking.
/// </summary>
public sealed class PreviewDebouncer
{
    public static readonly   TimeSpan                 DefaultDelay = TimeSpan.FromMilliseconds(150);
    private readonly         DispatcherTimer          _timer;
    private readonly         Action<object>           _apply;
    private readonly         Func<object, object, bool> _sameTarget;
    private                 object? _pending;
    private                 object? _lastFired;

    public PreviewDebouncer(
        Action<object>             apply,
        Func<object, object, bool>? sameTarget = null,
        TimeSpan?                   delay      = null
    )
    {
        _apply      = apply ?? throw new ArgumentNullException(nameof(apply));
        _sameTarget = sameTarget ?? ReferenceEquals;
        _timer      = new DispatcherTimer { Interval = delay ?? DefaultDelay };
        _timer.Tick += OnTick;
    }

    public void Schedule(object? target)
    {
        // null -> stop pending and clear both slots; nothing is applied.
        if (target is null)
        {
            Clear();

            return;
        }

        // Compare against the pending value while the timer runs, otherwise
        // against the last applied value; a match leaves everything as it is.
        var reference = _timer.IsEnabled ? _pending : _lastFired;

        if (reference != null && _sameTarget(target, reference))
        {
            return;
        }

        _pending = target;
        _timer.Stop();
        _timer.Start();
    }

    public void Clear()
    {
        _timer.Stop();
        _pending   = null;
        _lastFired = null;
    }

    private void OnTick(object? sender, EventArgs e)
    {
        _timer.Stop();
        var value = _pending;

        if (value is null) return;

        // Skip a value equal to the one applied last.
        if (_lastFired != null && _sameTarget(value, _lastFired)) return;

        _lastFired = value;
        _apply(value);
    }
}
