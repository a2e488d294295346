/*
 * Event data for a selection change: a kind plus the indices it touched, with one shared Bulk
 * instance that carries no indices.
 */
using System;
using System.Collections.Generic;

namespace Zenmevel.Core.FileSearchWindow;

public sealed class SelectionChangedEventArgs : EventArgs
{
	private readonly SelectionChangeKind kind;

	private readonly IReadOnlyList<int> affectedIndices;

	public static readonly SelectionChangedEventArgs Bulk = new SelectionChangedEventArgs(SelectionChangeKind.Bulk, Array.Empty<int>());

	public SelectionChangeKind Kind => kind;

	public IReadOnlyList<int> AffectedIndices => affectedIndices;

	public SelectionChangedEventArgs(SelectionChangeKind kind, IReadOnlyList<int>? affectedIndices)
	{
		this.kind = kind;
		// A null list becomes empty, so handlers never need a null check.
		this.affectedIndices = affectedIndices ?? Array.Empty<int>();
	}
}
