/*
 * Starts an ABP application around the Weighbridge contracts module, then reads permission
 * definitions and their state checkers from its container. The feature override has to be written
 * before the loop, because the state checkers read the feature's value each time they are asked.
 * Names that GetAll returns but no provider defined, such as the group name itself, print as not
 * defined.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;
using Volo.Abp.SimpleStateChecking;
using Zalvotia.Ics.Weighbridge.Features;
using Zalvotia.Ics.Weighbridge.Permissions;

namespace Zalvotia.Ics.Weighbridge.Example
{
    /// <summary>
    /// Does the host's part: loads the module, sets the EnableModule feature value from the first
    /// argument when one is given, and prints each permission name with its state.
    /// </summary>
    public class Program
    {
        public static async Task Main(string[] args)
        {
            using var application = AbpApplicationFactory.Create<WeighbridgeApplicationContractsModule>();
            application.Initialize();
            var services = application.ServiceProvider;
            if (args.Length > 0)
            {
                // The value is stored exactly as typed. Only text that bool.TryParse reads as
                // true, such as "True" or "true", switches the module on, and any other text
                // counts as off.
                services.GetRequiredService<FeatureChecker>().SetValue(WeighbridgeFeatures.EnableModule, args[0]);
            }
            var permissions = services.GetRequiredService<PermissionDefinitionManager>();
            var stateCheckers = services.GetRequiredService<ISimpleStateCheckerManager<PermissionDefinition>>();
            foreach (var name in WeighbridgePermissions.GetAll())
            {
                var permission = permissions.GetOrNull(name);
                if (permission == null)
                {
                    Console.WriteLine($"{name}: not defined");
                    continue;
                }
                var state = await stateCheckers.IsEnabledAsync(permission) ? "enabled" : "disabled";
                Console.WriteLine($"{name}: {permission.DisplayName.Name}, {state}");
            }
        }
    }
}
