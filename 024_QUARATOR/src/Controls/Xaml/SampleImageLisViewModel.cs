/*
 * An editable phase view model, created by SampleImageLisActivity, whose only data is Images, a
 * list fetched again from RImageFactory.GetImageList on every read.
 */
using System.Collections.Generic;

using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.ViewModel.Core.Table;

using QUARATOR.View.Core;
using QUARATOR.Activity.Core;
using LANVOVO.Core.Images;

namespace QUARATOR.Controls.Xaml
{
    public class SampleImageLisViewModel: RBaseEditablePhaseViewModel
    {
        public SampleImageLisViewModel(IActivity activity) : base(activity)
        {
        }

        public List<IImageDescription> Images
        {
            get
            {
                return RImageFactory.GetImageList();
            }
        }
    }
}
