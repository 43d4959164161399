// Stand-in for ABP's package Volo.Abp.Features, which the NuGet registry here does not serve: runs
// every feature definition provider that the loaded modules register, keeps the features, and
// answers whether one is enabled from the value that the host set for it, else its default value.
// The values stand in for ABP's feature-management store and are held in memory.
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Localization;
using Volo.Abp.Validation.StringValues;

namespace Volo.Abp.Features
{
    /// <summary>
    /// Conventional registration exposes every provider class under this type too, so that
    /// FeatureDefinitionManager is handed all of them.
    /// </summary>
    [ExposeServices(typeof(FeatureDefinitionProvider), IncludeSelf = true)]
    public abstract class FeatureDefinitionProvider : ITransientDependency
    {
        public abstract void Define(IFeatureDefinitionContext context);
    }

    public interface IFeatureDefinitionContext
    {
        FeatureGroupDefinition AddGroup(string name, LocalizableString displayName);
    }

    public class FeatureGroupDefinition
    {
        public string Name { get; }
        public LocalizableString DisplayName { get; }
        public List<FeatureDefinition> Features { get; } = new List<FeatureDefinition>();

        public FeatureGroupDefinition(string name, LocalizableString displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public FeatureDefinition AddFeature(string name, string defaultValue, LocalizableString displayName, LocalizableString description, ToggleStringValueType valueType, bool isVisibleToClients, bool isAvailableToHost)
        {
            var feature = new FeatureDefinition
            {
                Name = name,
                DefaultValue = defaultValue,
                DisplayName = displayName,
                Description = description,
                ValueType = valueType,
                IsVisibleToClients = isVisibleToClients,
                IsAvailableToHost = isAvailableToHost
            };
            Features.Add(feature);
            return feature;
        }
    }

    public class FeatureDefinition
    {
        public string Name { get; set; }
        public string DefaultValue { get; set; }
        public LocalizableString DisplayName { get; set; }
        public LocalizableString Description { get; set; }
        public ToggleStringValueType ValueType { get; set; }
        public bool IsVisibleToClients { get; set; }
        public bool IsAvailableToHost { get; set; }
    }

    public class FeatureDefinitionManager : IFeatureDefinitionContext, ISingletonDependency
    {
        private readonly List<FeatureGroupDefinition> _groups = new List<FeatureGroupDefinition>();

        public FeatureDefinitionManager(IEnumerable<FeatureDefinitionProvider> providers)
        {
            foreach (var provider in providers)
            {
                provider.Define(this);
            }
        }

        public IReadOnlyList<FeatureGroupDefinition> Groups => _groups;

        public FeatureDefinition GetOrNull(string name)
        {
            return _groups.SelectMany(group => group.Features).FirstOrDefault(feature => feature.Name == name);
        }

        FeatureGroupDefinition IFeatureDefinitionContext.AddGroup(string name, LocalizableString displayName)
        {
            var group = new FeatureGroupDefinition(name, displayName);
            // This stub keeps a second group with the same name, where ABP throws an AbpException
            // for a duplicate feature group.
            _groups.Add(group);
            return group;
        }
    }

    public interface IFeatureChecker
    {
        Task<bool> IsEnabledAsync(string name);
    }

    public class FeatureChecker : IFeatureChecker, ISingletonDependency
    {
        private readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();
        private readonly FeatureDefinitionManager _definitions;

        public FeatureChecker(FeatureDefinitionManager definitions)
        {
            _definitions = definitions;
        }

        public void SetValue(string name, string value)
        {
            _values[name] = value;
        }

        public Task<bool> IsEnabledAsync(string name)
        {
            // A name that was never set and is not defined gives false here, where ABP's checker
            // throws for an undefined feature. ABP also reads values through its chain of value
            // providers rather than from one host-wide map.
            var value = _values.TryGetValue(name, out var setValue) ? setValue : _definitions.GetOrNull(name)?.DefaultValue;
            return Task.FromResult(bool.TryParse(value, out var enabled) && enabled);
        }
    }
}
