/*
 * Enumerates a single geometry object: the first MoveNext returns true and later calls return
 * false until Reset, while Current always returns the wrapped object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using Xbim.Common.Geometry;

namespace Xbim.Geometry;

internal class XbimGeometryObjectEnumerator : IEnumerator<IXbimGeometryObject>, IEnumerator, IDisposable
{
	private IXbimGeometryObject shape;

	private bool atStart;

	public XbimGeometryObjectEnumerator(IXbimGeometryObject occShape)
	{
		shape = occShape;
		atStart = true;
	}

	public virtual bool MoveNext()
	{
		// First call returns true and clears atStart; every later call returns false.
		bool first = atStart;
		atStart = false;
		return first;
	}

	public virtual IXbimGeometryObject Current => shape;

	object System.Collections.IEnumerator.Current => shape;

	public virtual void Reset()
	{
		atStart = true;
	}

	[HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}
}
