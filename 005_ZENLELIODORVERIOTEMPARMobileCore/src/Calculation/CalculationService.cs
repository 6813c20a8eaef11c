/*
 * Empty implementation of ICalculationService with only a parameterless constructor.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Calculation
{
    public class CalculationService : ICalculationService
    {

        #region Constructors

        public CalculationService()
        {

        }

        #endregion

    }
}
