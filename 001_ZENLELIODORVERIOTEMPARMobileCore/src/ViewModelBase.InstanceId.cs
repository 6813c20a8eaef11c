using System;

namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Infrastructure
{
    public abstract partial class ViewModelBase
    {
        /// <summary>
        /// Identifies this view model instance; set once by the constructor.
        /// </summary>
        public Guid InstanceId { get; }
    }
}
