/*
 * Holds one RLoader's file wrappers and sets each wrapper's Loader to that loader whenever it is
 * inserted or replaced.
 */
using QUARATOR.Collection;

namespace QUARATOR.TypeManager.Overloader
{
    public class RLoadedFileWrapperCollection : ObservableCollectionAdv<RLoadedFileWrapper>
    {
        private RLoader _loader;
        public RLoadedFileWrapperCollection(RLoader loader)
        {
            _loader = loader;
        }
        protected override void InsertItem(int index, RLoadedFileWrapper fileWrapper)
        {
            base.InsertItem(index, fileWrapper);
            fileWrapper.Loader = _loader;
        }
        protected override void SetItem(int index, RLoadedFileWrapper fileWrapper)
        {
            base.SetItem(index, fileWrapper);
            fileWrapper.Loader = _loader;
        }
    }
}
