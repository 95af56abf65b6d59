namespace QUARATOR.Collection
{
	/// <summary>
	/// Lifecycle of IAsyncCollection; PartlyFilled means more portions can still be loaded with
	/// FillNext.
	/// </summary>
	public enum RAsyncCollectionState {Created, Filling, Filled, PartlyFilled, Stopping, FilledWithException,
		// Other names of the same states, as the filling process uses them
		Closed = Created, InWork = Filling, InProcess = PartlyFilled, Answered = Filled, Load = Filling,
        // A cache that no fill has started yet
        None = Created,
		// Names that the report viewers use
		Finished = Filled, ErrorInFill = FilledWithException, Error = FilledWithException,
		// Names that the data grid uses
		InitContext = Created, RunAsync = Filling, Loaded = Filled, Sleep = PartlyFilled,
		Loading = Filling,
		// Names that the report editor uses
		Primary = Created, Busy = Filling}
}
