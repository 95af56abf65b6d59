/*
 * A collection filled in steps, either synchronously or asynchronously, that raises events when a
 * fill starts and ends and exposes its state and any fill exception.
 */
using System;
using QUARATOR.Core;
namespace QUARATOR.Collection
{
	public interface IAsyncCollection
	{
		event EventHandler CollectionFillStarted;
		event EventHandler CollectionFilled;

		RAsyncCollectionState State { get; }
		Exception FillException { get; }

		void Stop();
		void AsyncFill();
		void Fill();
		void FillNext();
		void FillToEnd();
		void AsyncFillNext();
		void AsyncFillToEnd();
	}
}
