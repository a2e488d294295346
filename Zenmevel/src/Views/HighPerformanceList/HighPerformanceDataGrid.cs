/*
 * Shows very large lists in a DataGrid whose items come from an IAsyncRangeLoadable source that
 * fills pages in the background, either set directly as ItemsSource or built from ItemsProvider.
 * Source, layout and offset changes call ScheduleVisibleRangePrefetch, which throttles requests
 * and holds them back during fast scrolling, so only the visible pages plus a look-ahead are
 * requested. Thumb drags go through ImmediateSetVerticalScroll: the jump happens at once when
 * enough target rows are loaded, otherwise after a timer and an awaited fetch.
 * stableScrollSequence is a shared token that lets newer requests, source resets and unloading
 * invalidate older scrolls, whose results are then dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Zenmevel.Common;
using Zenmevel.Views.Utils;
using NLog;

namespace Zenmevel.Views.HighPerformanceList
{
	public class HighPerformanceDataGrid : DataGrid
	{
		private static readonly ILogger logger = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Timer delay used when scrolling is judged too fast to prefetch each step.
		/// </summary>
		private const int OptimizeScrollFrameGapMs = 30;
		/// <summary>
		/// Minimum gap between two prefetch starts; calls inside this gap are coalesced into one
		/// timer.
		/// </summary>
		private const int PrefetchDelayMs = 30;
		/// <summary>
		/// How long a thumb-drag position must stay unchanged before its rows are fetched and the
		/// scroll is applied; raised to at least FastStableScrollMinDelay while the thumb is being
		/// dragged.
		/// </summary>
		public static readonly DependencyProperty StableScrollDelayProperty =
			DependencyProperty.Register(nameof(StableScrollDelay), typeof(TimeSpan), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(TimeSpan.FromMilliseconds(20)));

		/// <summary>
		/// Fraction (0 to 1) of the target rows that must already be loaded for a thumb jump to
		/// apply immediately without waiting for a fetch.
		/// </summary>
		public static readonly DependencyProperty ImmediateLoadedRatioProperty =
			DependencyProperty.Register(nameof(ImmediateLoadedRatio), typeof(double), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(0.8));

		public static readonly DependencyProperty LookAheadPageCountProperty =
			DependencyProperty.Register(nameof(LookAheadPageCount), typeof(int), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(1));

		public static readonly DependencyProperty EnableDeferredThumbScrollProperty =
			DependencyProperty.Register(nameof(EnableDeferredThumbScroll), typeof(bool), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(true, OnEnableDeferredThumbScrollChanged));

		/// <summary>
		/// Changing the provider, PageSize or PlaceholderItem rebuilds ItemsSource as a new
		/// AsyncVirtualizingList.
		/// </summary>
		public static readonly DependencyProperty ItemsProviderProperty =
			DependencyProperty.Register(nameof(ItemsProvider), typeof(IAsyncRangeItemsProvider<object>),
				typeof(HighPerformanceDataGrid), new PropertyMetadata(null, OnAsyncSourcePropertyChanged));

		public static readonly DependencyProperty PageSizeProperty =
			DependencyProperty.Register(nameof(PageSize), typeof(int), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(100, OnAsyncSourcePropertyChanged));

		public static readonly DependencyProperty PlaceholderItemProperty =
			DependencyProperty.Register(nameof(PlaceholderItem), typeof(object), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(null, OnAsyncSourcePropertyChanged));

		public static readonly DependencyProperty AutomationItemNamePathProperty =
			DependencyProperty.Register(nameof(AutomationItemNamePath), typeof(string), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(null, OnAutomationPropertyChanged));

		public static readonly DependencyProperty AutomationItemDescriptionPathProperty =
			DependencyProperty.Register(nameof(AutomationItemDescriptionPath), typeof(string), typeof(HighPerformanceDataGrid),
				new PropertyMetadata(null, OnAutomationPropertyChanged));

		private static readonly TimeSpan FastStableScrollMinDelay = TimeSpan.FromMilliseconds(100);

		private ScrollViewer scrollViewer;
		private ScrollBar verticalScrollBar;
		private System.Windows.Threading.DispatcherTimer stableScrollTimer;
		private System.Windows.Threading.DispatcherTimer prefetchTimer;
		/// <summary>
		/// Tick of the last prefetch start; null means none since the last reset, which makes the
		/// next prefetch run at once.
		/// </summary>
		private int? lastUpdateTick;
		/// <summary>
		/// predictionScrollOffset and lastPredictionTick hold the previous scroll sample used to
		/// estimate scroll speed; NaN means no sample yet.
		/// </summary>
		private int lastPredictionTick;
		private bool isThumbTracking;
		private bool isLoadingScrollValue;
		private bool isSynchronizingAsyncItemsSource;
		/// <summary>
		/// Incremented to invalidate every scroll request issued earlier; a request only acts while
		/// its captured value still equals this field.
		/// </summary>
		private int stableScrollSequence;
		private double predictionScrollOffset = double.NaN;
		private double? pendingScrollVerticalOffset;
		private HighPerformanceGridAutomationPeer automationPeer;

		public HighPerformanceDataGrid()
		{
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;
		}

		public TimeSpan StableScrollDelay
		{
			get => (TimeSpan)GetValue(StableScrollDelayProperty);
			set => SetValue(StableScrollDelayProperty, value);
		}

		public double ImmediateLoadedRatio
		{
			get => (double)GetValue(ImmediateLoadedRatioProperty);
			set => SetValue(ImmediateLoadedRatioProperty, value);
		}

		public int LookAheadPageCount
		{
			get => (int)GetValue(LookAheadPageCountProperty);
			set => SetValue(LookAheadPageCountProperty, value);
		}

		public bool EnableDeferredThumbScroll
		{
			get => (bool)GetValue(EnableDeferredThumbScrollProperty);
			set => SetValue(EnableDeferredThumbScrollProperty, value);
		}

		public IAsyncRangeItemsProvider<object> ItemsProvider
		{
			get => (IAsyncRangeItemsProvider<object>)GetValue(ItemsProviderProperty);
			set => SetValue(ItemsProviderProperty, value);
		}

		public int PageSize
		{
			get => (int)GetValue(PageSizeProperty);
			set => SetValue(PageSizeProperty, value);
		}

		public object PlaceholderItem
		{
			get => GetValue(PlaceholderItemProperty);
			set => SetValue(PlaceholderItemProperty, value);
		}

		public string AutomationItemNamePath
		{
			get => (string)GetValue(AutomationItemNamePathProperty);
			set => SetValue(AutomationItemNamePathProperty, value);
		}

		public string AutomationItemDescriptionPath
		{
			get => (string)GetValue(AutomationItemDescriptionPathProperty);
			set => SetValue(AutomationItemDescriptionPathProperty, value);
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			AttachScrollViewer();
		}

		protected override AutomationPeer OnCreateAutomationPeer()
		{
			return automationPeer ?? (automationPeer = new HighPerformanceGridAutomationPeer(this));
		}

		/// <summary>
		/// A new source invalidates all pending scroll work and speed samples, because they refer
		/// to the old source's rows and offsets.
		/// </summary>
		protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
		{
			CancelLoadingRequests();
			CancelScheduledVisibleRangePrefetch();
			lastUpdateTick = null;
			predictionScrollOffset = double.NaN;

			if (oldValue is IAsyncRangeLoadable oldAsyncSource)
			{
				oldAsyncSource.BecameFullyLoaded -= OnItemsSourceBecameFullyLoaded;
			}

			if (newValue is IAsyncRangeLoadable newAsyncSource)
			{
				newAsyncSource.BecameFullyLoaded += OnItemsSourceBecameFullyLoaded;
			}

			// The fully-loaded event moves from the old async source to the new one, so an old
			// source can no longer change this grid's deferred-scroll state.
			base.OnItemsSourceChanged(oldValue, newValue);

			// A source assigned from outside clears ItemsProvider so the two cannot disagree;
			// while SynchronizeAsyncItemsSource is assigning its own list the flag keeps the
			// provider. Setting it to null re-enters SynchronizeAsyncItemsSource, which returns
			// immediately.
			if (!isSynchronizingAsyncItemsSource && ItemsProvider != null)
			{
				ItemsProvider = null;
			}

			UpdateDeferredThumbScrollState();
			ScheduleVisibleRangePrefetch();
			automationPeer?.ScheduleRefresh();
		}

		protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
		{
			base.OnItemsChanged(e);
			automationPeer?.ScheduleRefresh();

			// Only a Reset (the whole list replaced) invalidates scroll state; adds and removes
			// keep the current position.
			if (e.Action != NotifyCollectionChangedAction.Reset)
				return;

			CancelLoadingRequests();
			CancelScheduledVisibleRangePrefetch();
			lastUpdateTick = null;
			predictionScrollOffset = double.NaN;

			// After a reset the old offset may point past the new list, so the view returns to the
			// top before the first prefetch.
			ScrollViewer scrollViewer = GetScrollViewer();
			if (scrollViewer != null && scrollViewer.VerticalOffset != 0.0)
			{
				scrollViewer.ScrollToVerticalOffset(0.0);
			}

			UpdateDeferredThumbScrollState();
			ScheduleVisibleRangePrefetch();
		}

		protected override void OnLoadingRow(DataGridRowEventArgs e)
		{
			base.OnLoadingRow(e);
			automationPeer?.ScheduleRefresh();
			if (UiPerfLog.Enabled)
				UiPerfLog.Stamp($"HPG.LoadingRow idx={e.Row.GetIndex()} row=0x{e.Row.GetHashCode():X}");
		}

		protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Clicks on placeholder rows are handled here and never reach the base class.
			if (TrySelectPlaceholderRow(e))
				return;

			base.OnPreviewMouseLeftButtonDown(e);
		}

		private static void OnEnableDeferredThumbScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as HighPerformanceDataGrid)?.UpdateDeferredThumbScrollState();
		}

		private static void OnAsyncSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as HighPerformanceDataGrid)?.SynchronizeAsyncItemsSource();
		}

		private static void OnAutomationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as HighPerformanceDataGrid)?.automationPeer?.ScheduleRefresh();
		}

		/// <summary>
		/// Falls back to the item's ToString when no name is found, and appends the description
		/// after " - " when there is one, e.g. name "report.txt" and description "Documents" give
		/// "report.txt - Documents".
		/// </summary>
		internal string GetAutomationName(object item)
		{
			var name = GetAutomationPath(item, AutomationItemNamePath);
			var description = GetAutomationPath(item, AutomationItemDescriptionPath);
			if (string.IsNullOrWhiteSpace(name))
				name = item?.ToString() ?? string.Empty;
			return string.IsNullOrWhiteSpace(description) ? name : $"{name} - {description}";
		}

		private static string GetAutomationPath(object item, string path)
		{
			if (item == null || string.IsNullOrWhiteSpace(path))
				return null;
			// The path is looked up as a single property name on the item; an unknown name or a
			// null value gives null.
			var property = TypeDescriptor.GetProperties(item)[path];
			return property?.GetValue(item)?.ToString();
		}

		private void SynchronizeAsyncItemsSource()
		{
			if (ItemsProvider == null)
				return;

			try
			{
				isSynchronizingAsyncItemsSource = true;
				// Every call builds a fresh list, so page size, placeholder and provider changes
				// all discard loaded pages; a page size below 1 is raised to 1.
				ItemsSource = new AsyncVirtualizingList<object>(
					ItemsProvider,
					PlaceholderItem,
					Math.Max(1, PageSize),
					30000);
			}
			finally
			{
				isSynchronizingAsyncItemsSource = false;
			}
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			automationPeer?.ScheduleRefresh();
			// Posted at Background priority so it runs after pending layout, when the template's
			// ScrollViewer exists in the visual tree.
			Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(AttachScrollViewer));
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			automationPeer?.CancelRefresh();
			CancelLoadingRequests();
			CancelScheduledVisibleRangePrefetch();
			DetachScrollViewer();
		}

		private void AttachScrollViewer()
		{
			var attachedScrollViewer = ViewUtils.FindDescendant<ScrollViewer>(this);
			// Same viewer as before: only the scroll bar is re-checked and a prefetch is
			// scheduled, so the ScrollChanged handler is never attached twice.
			if (attachedScrollViewer == scrollViewer)
			{
				AttachVerticalScrollBar();
				ScheduleVisibleRangePrefetch();
				return;
			}

			DetachScrollViewer();
			scrollViewer = attachedScrollViewer;
			if (scrollViewer == null)
				return;

			scrollViewer.ScrollChanged += OnScrollViewerScrollChanged;
			UpdateDeferredThumbScrollState();
			AttachVerticalScrollBar();
			ScheduleVisibleRangePrefetch();
		}

		private void DetachScrollViewer()
		{
			if (scrollViewer == null)
				return;

			DetachVerticalScrollBar();
			scrollViewer.ScrollChanged -= OnScrollViewerScrollChanged;
			scrollViewer = null;
		}

		private void OnScrollViewerScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// A scroll applied by SetScrollVerticalOffset has scheduled its own prefetch, and a
			// thumb drag waiting for its target leaves the prefetch to that request.
			if (isLoadingScrollValue || (isThumbTracking && pendingScrollVerticalOffset != null))
				return;

			if (e.VerticalChange == 0 && e.ViewportHeightChange == 0 && e.ExtentHeightChange == 0)
				return;

			ScheduleVisibleRangePrefetch();
		}

		private void UpdateDeferredThumbScrollState()
		{
			if (scrollViewer != null)
			{
				// Deferred thumb scrolling stays on only while the async source still has unloaded
				// rows; a source that is not async reports not-loaded here, so deferral is on
				// whenever enabled.
				scrollViewer.IsDeferredScrollingEnabled = EnableDeferredThumbScroll &&
					!(GetAsyncSource()?.IsFullyLoaded ?? false);
			}
		}

		private void OnItemsSourceBecameFullyLoaded(object sender, EventArgs e)
		{
			UpdateDeferredThumbScrollState();
		}

		private void AttachVerticalScrollBar()
		{
			// Takes the first vertical ScrollBar in a depth-first search of the grid's visual
			// tree.
			var scrollBar = FindVisualDescendant(this, Orientation.Vertical);
			if (scrollBar == verticalScrollBar)
				return;

			DetachVerticalScrollBar();
			verticalScrollBar = scrollBar;
			if (verticalScrollBar == null)
				return;

			verticalScrollBar.Scroll += VerticalScrollBar_Scroll;
		}

		private void DetachVerticalScrollBar()
		{
			if (verticalScrollBar == null)
				return;

			// Dropping the bar also ends any drag in progress and invalidates its pending scroll,
			// so a drag cannot finish against a detached bar.
			verticalScrollBar.Scroll -= VerticalScrollBar_Scroll;
			verticalScrollBar = null;
			isThumbTracking = false;
			CancelLoadingRequests();
		}

		private void VerticalScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			if (!EnableDeferredThumbScroll)
				return;

			// Once every row is loaded, thumb events are left to the normal ScrollViewer
			// behaviour.
			if (ItemsSource is IAsyncRangeLoadable source && source.IsFullyLoaded)
				return;

			if (e.ScrollEventType == ScrollEventType.ThumbTrack)
			{
				isThumbTracking = true;
				// Each ThumbTrack event replaces the pending target, so only the latest drag
				// position is finally applied.
				ImmediateSetVerticalScroll(e.NewValue, StringResources.GetString(40869));
				return;
			}

			// EndScroll counts only when it ends a thumb drag; clicks on arrows or the track are
			// not intercepted.
			if (e.ScrollEventType != ScrollEventType.EndScroll || !isThumbTracking)
				return;

			isThumbTracking = false;
			if (SetScrollVerticalOffsetImmediate(e.NewValue))
				e.Handled = true;
		}

		private bool TrySelectPlaceholderRow(MouseButtonEventArgs e)
		{
			// Because every unloaded row carries the same placeholder object, the clicked row is
			// selected by its container index.
			var placeholderItem = (ItemsSource as IAsyncRangeLoadable)?.PlaceholderItem;
			if (placeholderItem == null)
				return false;

			var originalSource = e.OriginalSource as DependencyObject;
			if (originalSource == null)
				return false;

			var row = originalSource as DataGridRow
				?? ViewUtils.FindAncestor<DataGridRow>(originalSource);
			if (row == null || row.DataContext != placeholderItem)
				return false;

			int index = ItemContainerGenerator.IndexFromContainer(row);
			if (index < 0)
				return false;

			SelectedIndex = index;
			row.Focus();
			e.Handled = true;
			return true;
		}

		private void ScheduleVisibleRangePrefetch()
		{
			var source = ItemsSource as IAsyncRangeLoadable;
			var scrollViewer = GetScrollViewer();
			if (source == null || scrollViewer == null || source.Count == 0)
				return;

			// The clamped offset is used as the first row index, and the visible range hint is
			// updated before any throttling so the source always knows the current window.
			int firstVisibleIndex = GetVisibleFirstIndex(scrollViewer, scrollViewer.VerticalOffset);
			int visibleItemCount = GetVisibleItemCount(scrollViewer);
			source.UpdateVisibleRangeHint(firstVisibleIndex, visibleItemCount);

			int now = Environment.TickCount;
			double previousOffset = scrollViewer.VerticalOffset;
			double scrollVelocity = 0;
			// Speed is in offset units per millisecond, only from a sample less than 250 ms old;
			// e.g. moving 60 rows in 30 ms gives 2.
			if (!double.IsNaN(predictionScrollOffset))
			{
				int elapsed = now - lastPredictionTick;
				if (elapsed > 0 && elapsed < 250)
					scrollVelocity = Math.Abs(previousOffset - predictionScrollOffset) / elapsed;
			}
			lastPredictionTick = now;
			predictionScrollOffset = previousOffset;

			// Speed times 16 approximates rows per 16 ms frame; with 20 visible rows, 2 rows/ms
			// gives 32 > 20, so the prefetch waits OptimizeScrollFrameGapMs instead of fetching
			// pages that will scroll away.
			if (scrollVelocity * 16 > Math.Max(8, visibleItemCount))
			{
				ScheduleStableScroll(OptimizeScrollFrameGapMs);
				return;
			}

			// No earlier prefetch yields int.MaxValue (run now); a negative gap after TickCount
			// wraps also runs now. With 12 ms elapsed the prefetch is scheduled 18 ms later.
			int elapsedSinceUpdate = lastUpdateTick.HasValue ? unchecked(Environment.TickCount - lastUpdateTick.Value) : int.MaxValue;
			if (elapsedSinceUpdate >= PrefetchDelayMs || elapsedSinceUpdate < 0)
			{
				CancelScheduledVisibleRangePrefetch();
				StartVisibleRangePrefetch();
			}
			else
			{
				ScheduleStableScroll(Math.Max(1, PrefetchDelayMs - elapsedSinceUpdate));
			}
		}

		private void ScheduleStableScroll(int delayMs)
		{
			// Only one prefetch timer exists at a time; later calls while it is pending are
			// absorbed by it.
			if (prefetchTimer != null)
				return;

			double expectedOffset = GetScrollViewer()?.VerticalOffset ?? double.NaN;
			prefetchTimer = new System.Windows.Threading.DispatcherTimer(
				TimeSpan.FromMilliseconds(delayMs),
				System.Windows.Threading.DispatcherPriority.Background,
				(sender, e) =>
				{
					CancelScheduledVisibleRangePrefetch();
					var scrollViewer = GetScrollViewer();
					// If the view moved more than half a row since scheduling, scrolling is still
					// under way, so the check is repeated after PrefetchDelayMs instead of
					// prefetching.
					if (scrollViewer != null && !double.IsNaN(expectedOffset) &&
						Math.Abs(scrollViewer.VerticalOffset - expectedOffset) > 0.5)
					{
						ScheduleStableScroll(PrefetchDelayMs);
						return;
					}
					StartVisibleRangePrefetch();
				},
				Dispatcher);
			prefetchTimer.Start();
		}

		private void StartVisibleRangePrefetch()
		{
			// Stamped before the checks, so even a call with no source counts toward the throttle
			// gap.
			lastUpdateTick = Environment.TickCount;
			var source = ItemsSource as IAsyncRangeLoadable;
			var scrollViewer = GetScrollViewer();
			if (source == null || scrollViewer == null || source.Count == 0)
				return;

			int firstVisibleIndex = GetVisibleFirstIndex(scrollViewer, scrollViewer.VerticalOffset);
			int visibleItemCount = GetVisibleItemCount(scrollViewer);
			source.UpdateVisibleRangeHint(firstVisibleIndex, visibleItemCount);

			// Visible range's covering page(s) + LookAheadPageCount subsequent pages.
			var pageIndexes = GetVisiblePageIndexes(
				firstVisibleIndex, visibleItemCount, source.Count, source.PageSize, Math.Max(0, LookAheadPageCount));
			if (pageIndexes.Count == 0)
				return;

			// Fire-and-forget; PrefetchPagesAsync catches and logs its own failures.
			_ = PrefetchPagesAsync(source, pageIndexes);
		}

		private void CancelScheduledVisibleRangePrefetch()
		{
			prefetchTimer?.Stop();
			prefetchTimer = null;
		}

		/// <summary>
		/// Wrapper for discarded tasks: a failed prefetch is only logged, and the grid keeps
		/// showing placeholders for those rows.
		/// </summary>
		private async Task PrefetchPagesAsync(IAsyncRangeLoadable source, IReadOnlyList<int> pageIndexes)
		{
			try
			{
				await source.PrefetchPagesAsync(pageIndexes);
			}
			catch (Exception ex)
			{
				logger.Debug(ex, "PrefetchPagesAsync failed");
			}
		}

		private void ImmediateSetVerticalScroll(double verticalOffset, string log)
		{
			var scrollViewer = GetScrollViewer();
			if (scrollViewer == null)
				return;

			// The captured sequence ties this request to its timer and fetch; any later scroll or
			// cancel makes it stale.
			int sequence = ++stableScrollSequence;
			double targetOffset = ClampVerticalOffset(scrollViewer, verticalOffset);
			pendingScrollVerticalOffset = targetOffset;
			if (TryApplyLoadedScroll(sequence, targetOffset, log))
			{
				CancelScheduledStableScroll();
				return;
			}

			// While dragging, the delay is raised to at least 100 ms so rows are not fetched for
			// positions the thumb is merely passing.
			TimeSpan delay = isThumbTracking && StableScrollDelay < FastStableScrollMinDelay
				? FastStableScrollMinDelay
				: StableScrollDelay;

			// Replacing the timer restarts the wait, so the scroll applies only after the thumb
			// rests for the whole delay.
			stableScrollTimer?.Stop();
			stableScrollTimer = new System.Windows.Threading.DispatcherTimer(
				delay,
				System.Windows.Threading.DispatcherPriority.Background,
				(sender, e) =>
				{
					CancelScheduledStableScroll();
					_ = ApplyStableScrollAsync(sequence, targetOffset, log);
				},
				Dispatcher);
			stableScrollTimer.Start();
		}

		private async Task ApplyStableScrollAsync(int sequence, double verticalOffset, string reason)
		{
			// Checked before the fetch and again after it, because a newer request or a source
			// change may arrive while the fetch is awaited.
			if (sequence != stableScrollSequence)
				return;

			try
			{
				var source = ItemsSource as IAsyncRangeLoadable;
				var scrollViewer = GetScrollViewer();
				if (source == null || scrollViewer == null || source.Count == 0)
				{
					FinalizeCurrentScroll(sequence);
					return;
				}

				double targetOffset = ClampVerticalOffset(scrollViewer, verticalOffset);
				int firstVisibleIndex = GetVisibleFirstIndex(scrollViewer, targetOffset);
				int visibleItemCount = GetVisibleItemCount(scrollViewer);
				logger.Debug(reason + $" (offset={targetOffset})" + $"EnsureRangeFetched (startIndex={firstVisibleIndex}, count={visibleItemCount})");
				// Waits until the target rows are loaded, so the jump shows data rather than
				// placeholders.
				await source.EnsureRangeFetchedAsync(firstVisibleIndex, visibleItemCount);
				logger.Debug("EnsureRangeFetchedFinished: " + reason);

				if (sequence != stableScrollSequence)
					return;

				scrollViewer = GetScrollViewer();
				if (scrollViewer == null)
				{
					FinalizeCurrentScroll(sequence);
					return;
				}

				logger.Debug($"ApplyStableScrollAsync (offset={targetOffset}, reason={reason})");
				SetScrollVerticalOffset(scrollViewer, targetOffset);
				logger.Debug($"ApplyStableScrollFinished: {reason}");
			}
			catch (Exception ex)
			{
				// A failed fetch clears the pending target only if this request is still current,
				// leaving a newer one untouched.
				FinalizeCurrentScroll(sequence);
				logger.Debug(ex, $"ApplyStableScrollAsync failed on {reason}");
			}
		}

		private async Task EnsureVisibleRangeFetchedAsync(IAsyncRangeLoadable source, int firstVisibleIndex, int visibleItemCount, string reason)
		{
			try
			{
				await source.EnsureRangeFetchedAsync(firstVisibleIndex, visibleItemCount);
			}
			catch (Exception ex)
			{
				logger.Debug(ex, StringResources.GetString(86921) + reason);
			}
		}

		private void SetScrollVerticalOffset(ScrollViewer scrollViewer, double verticalOffset)
		{
			try
			{
				// Applying a scroll clears the pending target and schedules a prefetch for the new
				// position, including its look-ahead pages.
				isLoadingScrollValue = true;
				pendingScrollVerticalOffset = null;
				scrollViewer.ScrollToVerticalOffset(ClampVerticalOffset(scrollViewer, verticalOffset));
				ScheduleVisibleRangePrefetch();
			}
			finally
			{
				isLoadingScrollValue = false;
			}
		}

		private bool SetScrollVerticalOffsetImmediate(double verticalOffset)
		{
			var source = ItemsSource as IAsyncRangeLoadable;
			var scrollViewer = GetScrollViewer();
			if (source == null || scrollViewer == null || source.Count == 0)
			{
				pendingScrollVerticalOffset = null;
				return false;
			}

			double targetOffset = ClampVerticalOffset(scrollViewer, verticalOffset);
			int firstVisibleIndex = GetVisibleFirstIndex(scrollViewer, targetOffset);
			int visibleItemCount = GetVisibleItemCount(scrollViewer);
			// Invalidates any drag scroll still waiting on its timer, then starts fetching the
			// release position without waiting for the result.
			CancelLoadingRequests();

			_ = EnsureVisibleRangeFetchedAsync(source, firstVisibleIndex, visibleItemCount, "ImmediateSetVerticalScrollAsync: thumb release");
			return false;
		}

		private bool TryApplyLoadedScroll(int sequence, double verticalOffset, string reason)
		{
			var source = ItemsSource as IAsyncRangeLoadable;
			var scrollViewer = GetScrollViewer();
			if (source == null || scrollViewer == null || source.Count == 0)
				return false;

			int firstVisibleIndex = GetVisibleFirstIndex(scrollViewer, verticalOffset);
			int visibleItemCount = GetVisibleItemCount(scrollViewer);
			// E.g. 30 visible rows with 24 loaded give 0.8, which meets the default ratio, so the
			// jump is applied without waiting.
			double loadedRatio = source.GetLoadedRatioInRange(firstVisibleIndex, visibleItemCount);
			if (loadedRatio < ImmediateLoadedRatio)
				return false;

			logger.Debug(string.Format(StringResources.GetString(40811), reason, verticalOffset) +
				string.Format(StringResources.GetString(87117), firstVisibleIndex, visibleItemCount, loadedRatio));

			// A stale request still returns true so the caller drops its timer, but the view is
			// not moved.
			if (sequence != stableScrollSequence)
				return true;

			SetScrollVerticalOffset(scrollViewer, verticalOffset);
			// The rest of the range is fetched in the background after the jump, filling any rows
			// still shown as placeholders.
			_ = EnsureVisibleRangeFetchedAsync(source, firstVisibleIndex, visibleItemCount, reason + StringResources.GetString(87970));
			return true;
		}

		private void CancelLoadingRequests()
		{
			// Bumping the sequence invalidates both timed and awaiting scroll requests without
			// tracking them one by one.
			stableScrollSequence++;
			pendingScrollVerticalOffset = null;
			CancelScheduledStableScroll();
		}

		private void FinalizeCurrentScroll(int sequence)
		{
			if (sequence == stableScrollSequence)
			{
				pendingScrollVerticalOffset = null;
			}
		}

		private void CancelScheduledStableScroll()
		{
			stableScrollTimer?.Stop();
			stableScrollTimer = null;
		}

		private IAsyncRangeLoadable GetAsyncSource()
		{
			return ItemsSource as IAsyncRangeLoadable;
		}

		private ScrollViewer GetScrollViewer()
		{
			// Falls back to a tree search when no viewer is attached yet, for example before the
			// template is applied.
			return scrollViewer ?? ViewUtils.FindDescendant<ScrollViewer>(this);
		}

		///<summary>Current measured vertical scroll offset (0 if no ScrollViewer is attached).</summary>
		public double CurrentVerticalOffset => GetScrollViewer()?.VerticalOffset ?? 0;

		private int GetVisibleItemCount(ScrollViewer scrollViewer)
		{
			// The viewport height is used directly as a row count, matching the offset being
			// treated as a row index; if it is zero, row height and control height give an
			// estimate, else 1.
			int rowsInViewport = (int)Math.Ceiling(scrollViewer.ViewportHeight);
			if (rowsInViewport > 0)
				return rowsInViewport;

			if (RowHeight > 0)
				return Math.Max(1, (int)Math.Ceiling(ActualHeight / RowHeight));

			return 1;
		}

		private int GetVisibleFirstIndex(ScrollViewer scrollViewer, double verticalOffset)
		{
			// E.g. an offset of 250.6 gives row 250; NaN or infinite offsets fall back to the
			// current offset.
			return Math.Max(0, (int)Math.Floor(ClampVerticalOffset(scrollViewer, verticalOffset)));
		}

		private double ClampVerticalOffset(ScrollViewer scrollViewer, double verticalOffset)
		{
			if (double.IsNaN(verticalOffset) || double.IsInfinity(verticalOffset))
				return scrollViewer.VerticalOffset;

			// Limited to 0..ScrollableHeight; when ScrollableHeight is negative the result is 0.
			return Math.Max(0, Math.Min(scrollViewer.ScrollableHeight,
				verticalOffset > scrollViewer.ScrollableHeight 
					? scrollViewer.ScrollableHeight 
					: verticalOffset));
		}

		/// <summary>
		/// Page indexes needing warming — visible range's covering page(s) plus up to
		/// lookAheadPageCount subsequent pages. Algorithm: visible covering pages, then next
		/// lookAheadPageCount pages beyond the last, not past the last page.
		/// </summary>
		private static IReadOnlyList<int> GetVisiblePageIndexes(
			int firstVisibleIndex,
			int visibleItemCount,
			int totalItemCount,
			int pageSize,
			int lookAheadPageCount)
		{
			// All page values here are item indexes of page starts, not page numbers.
			if (totalItemCount <= 0 || pageSize <= 0)
				return Array.Empty<int>();

			// The first index is clamped into the list and at least one row is treated as visible,
			// so an empty viewport still fetches its page.
			firstVisibleIndex = Math.Max(0, Math.Min(firstVisibleIndex, totalItemCount - 1));
			visibleItemCount = Math.Max(1, visibleItemCount);
			int lastVisibleIndex = Math.Min(totalItemCount - 1, firstVisibleIndex + visibleItemCount - 1);

			int firstVisiblePage = FloorToPageStart(firstVisibleIndex, pageSize);
			int lastVisiblePage = FloorToPageStart(lastVisibleIndex, pageSize);
			// Holds the start index of the last page, the limit for look-ahead.
			int totalPages = FloorToPageStart(totalItemCount - 1, pageSize);

			var indexes = new List<int>();
			for (int pageStart = firstVisiblePage; pageStart <= lastVisiblePage; pageStart += pageSize)
				indexes.Add(pageStart);

			// E.g. first 250, 30 visible, 1000 items, page size 100, look-ahead 1: rows 250..279
			// lie in page 200, the last page starts at 900, so the result is 200 and 300.
			int nextStart = lastVisiblePage + pageSize;
			int loaded = 0;
			while (loaded < lookAheadPageCount && nextStart <= totalPages)
			{
				indexes.Add(nextStart);
				nextStart += pageSize;
				loaded++;
			}

			return indexes;
		}

		/// <summary>
		/// Integer division rounds down, e.g. index 279 with page size 100 gives 200.
		/// </summary>
		private static int FloorToPageStart(int index, int pageSize)
		{
			return (index / pageSize) * pageSize;
		}

		private static ScrollBar FindVisualDescendant(DependencyObject parent, Orientation orientation)
		{
			if (parent == null)
				return null;

			int childCount = VisualTreeHelper.GetChildrenCount(parent);
			for (int i = 0; i < childCount; i++)
			{
				var child = VisualTreeHelper.GetChild(parent, i);
				// Depth-first: a match found earlier in child order wins, even if it is deeper in
				// the tree.
				if (child is ScrollBar match && match.Orientation == orientation)
					return match;

				var descendant = FindVisualDescendant(child, orientation);
				if (descendant != null)
					return descendant;
			}

			return null;
		}
	}
}
