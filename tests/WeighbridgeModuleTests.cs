/*
 * Checks, against an ABP application built from the contracts module, four things. The Weighbridge
 * permission provider must build one group with three parent permissions and their children, and
 * the EnableModule feature must switch every one of them on and off. The feature must be defined
 * off by default, and the constant lists must return the expected names. Each test resolves
 * singletons through Get from the application that the constructor initialised.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;
using Volo.Abp.SimpleStateChecking;
using Xunit;
using Zalvotia.Ics.Weighbridge.Features;
using Zalvotia.Ics.Weighbridge.Localization;
using Zalvotia.Ics.Weighbridge.Permissions;

namespace Zalvotia.Ics.Weighbridge.Tests
{
    public class WeighbridgeModuleTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so each test gets its own application and its
        /// own singleton FeatureChecker, and a value set in one test cannot reach another.
        /// </summary>
        private readonly IAbpApplicationWithInternalServiceProvider _application;

        public WeighbridgeModuleTests()
        {
            _application = AbpApplicationFactory.Create<WeighbridgeApplicationContractsModule>();
            _application.Initialize();
        }

        public void Dispose()
        {
            _application.Dispose();
        }

        private T Get<T>()
        {
            return _application.ServiceProvider.GetRequiredService<T>();
        }

        [Fact]
        public void Define_BuildsTheWeighbridgeGroup_AndNoPermissionForUndefinedNames()
        {
            var permissions = Get<PermissionDefinitionManager>();
            // Passes only if exactly one group carries the Weighbridge group name.
            var group = Assert.Single(permissions.Groups, g => g.Name == WeighbridgePermissions.GroupName);
            // The expected order is depth-first: each parent comes first, followed by its
            // children, as GetSelfAndDescendants prepends the parent. Reordering the calls in the
            // provider therefore fails this test. The children of different parents share display
            // keys such as "Permission:Create".
            Assert.Equal(
                new[]
                {
                    (WeighbridgePermissions.WeighbridgeRecord.Default, "Permission:WeighbridgeRecord"),
                    (WeighbridgePermissions.WeighbridgeRecord.Create, "Permission:Create"),
                    (WeighbridgePermissions.WeighbridgeRecord.Update, "Permission:Update"),
                    (WeighbridgePermissions.WeighbridgeRecord.Delete, "Permission:Delete"),
                    (WeighbridgePermissions.WeighbridgeClient.Default, "Permission:WeighbridgeClient"),
                    (WeighbridgePermissions.WeighbridgeClient.Create, "Permission:Create"),
                    (WeighbridgePermissions.WeighbridgeClient.Update, "Permission:Update"),
                    (WeighbridgePermissions.WeighbridgeClient.Delete, "Permission:Delete"),
                    (WeighbridgePermissions.Reports.Default, "Permission:Reports"),
                    (WeighbridgePermissions.Reports.GoodsNameWeight, "Permission:GoodsNameWeightReport")
                },
                group.GetPermissionsWithChildren().Select(p => (p.Name, p.DisplayName.Name)));
            Assert.All(group.GetPermissionsWithChildren(), p => Assert.Equal(typeof(WeighbridgeResource), p.DisplayName.ResourceType));
            // Only the three parents sit directly in the group; Create, Update, Delete and
            // GoodsNameWeight hang below them as children.
            Assert.Equal(new[] { WeighbridgePermissions.WeighbridgeRecord.Default, WeighbridgePermissions.WeighbridgeClient.Default, WeighbridgePermissions.Reports.Default }, group.Permissions.Select(p => p.Name));
            // WeighbridgeGoods names exist as constants but are not defined, so the lookup through
            // every group and child finds nothing.
            Assert.Null(permissions.GetOrNull(WeighbridgePermissions.WeighbridgeGoods.Default));
            Assert.Null(permissions.GetOrNull(WeighbridgePermissions.GroupName));
        }

        [Fact]
        public async Task EnableModuleFeature_GatesEveryPermissionOfTheGroup()
        {
            // Single() assumes that no other loaded module registers a permission group; a second
            // group would fail this line.
            var permissions = Get<PermissionDefinitionManager>().Groups.Single().GetPermissionsWithChildren().ToArray();
            var stateCheckers = Get<ISimpleStateCheckerManager<PermissionDefinition>>();
            var features = Get<FeatureChecker>();

            // With nothing set, the feature's default of "False" applies, so every permission
            // starts disabled.
            Assert.All((await stateCheckers.IsEnabledAsync(permissions)).Values, Assert.False);
            features.SetValue(WeighbridgeFeatures.EnableModule, "True");
            Assert.All((await stateCheckers.IsEnabledAsync(permissions)).Values, Assert.True);
            // Setting "False" after "True" shows that a later value replaces the earlier one
            // rather than only ever enabling.
            features.SetValue(WeighbridgeFeatures.EnableModule, "False");
            Assert.All((await stateCheckers.IsEnabledAsync(permissions)).Values, Assert.False);
        }

        [Fact]
        public void FeatureDefinition_DefinesEnableModuleOffByDefault()
        {
            // Exactly one feature group with exactly one feature is expected across all loaded
            // modules.
            var group = Assert.Single(Get<FeatureDefinitionManager>().Groups);
            var feature = Assert.Single(group.Features);
            Assert.Equal(WeighbridgeFeatures.GroupName, group.Name);
            Assert.Equal(WeighbridgeFeatures.EnableModule, feature.Name);
            Assert.Equal("False", feature.DefaultValue);
            Assert.True(feature.IsVisibleToClients);
            Assert.True(feature.IsAvailableToHost);
        }

        [Fact]
        public void GetAll_ListsEveryConstantName()
        {
            var permissionNames = WeighbridgePermissions.GetAll();
            // Distinct means a name repeated in GetAll would not change this count of 19.
            Assert.Equal(19, permissionNames.Distinct().Count());
            Assert.Contains(WeighbridgePermissions.GroupName, permissionNames);
            Assert.Contains(WeighbridgePermissions.WeighbridgeReceivingUnit.Delete, permissionNames);
            // Sorting with the ordinal comparer makes the check independent of the order GetAll
            // returns, so the expected array must be written in ordinal order.
            Assert.Equal(new[] { WeighbridgeFeatures.GroupName, WeighbridgeFeatures.EnableModule }, WeighbridgeFeatures.GetAll().OrderBy(n => n, StringComparer.Ordinal));
        }
    }
}
