/*
 * Declares one lookup that maps a pair of ProductInfo values to an Incompatibility.
 */
namespace Siemens.Automation.CompatibilityCheck
{
    interface IIncompatibilities
    {
        Incompatibility Incompatibility(ProductInfo product1, ProductInfo product2);
    }
}
