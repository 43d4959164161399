// Stand-in for ABP's package Volo.Abp.Validation, which the NuGet registry here does not serve:
// marks a feature's value as an on/off toggle.
namespace Volo.Abp.Validation.StringValues
{
    public class ToggleStringValueType
    {
    }
}
