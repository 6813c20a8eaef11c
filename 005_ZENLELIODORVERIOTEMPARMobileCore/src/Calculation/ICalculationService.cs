/*
 * Declares the calculation service contract, which has no members.
 */
namespace ZENLELIO.DORVERIO.TEMPAR.Mobile.Core.Service.Calculation
{
    public interface ICalculationService
    {
    }
}
