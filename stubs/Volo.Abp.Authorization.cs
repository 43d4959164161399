// Stand-in for ABP's package Volo.Abp.Authorization, which the NuGet registry here does not serve:
// runs every permission definition provider that the loaded modules register, Define of all first
// and PostDefine of all after, keeps the groups and looks a permission up by name.
using System.Collections.Generic;
using System.Linq;
using Volo.Abp.DependencyInjection;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.SimpleStateChecking;

namespace Volo.Abp.Authorization
{
    public class AbpAuthorizationModule : AbpModule
    {
    }
}

namespace Volo.Abp.Authorization.Permissions
{
    /// <summary>
    /// Conventional registration exposes every provider class under this type too, so that
    /// PermissionDefinitionManager is handed all of them.
    /// </summary>
    [ExposeServices(typeof(PermissionDefinitionProvider), IncludeSelf = true)]
    public abstract class PermissionDefinitionProvider : ITransientDependency
    {
        public abstract void Define(IPermissionDefinitionContext context);

        public virtual void PostDefine(IPermissionDefinitionContext context)
        {
        }
    }

    public interface IPermissionDefinitionContext
    {
        PermissionGroupDefinition AddGroup(string name, LocalizableString displayName);
        PermissionGroupDefinition GetGroup(string name);
    }

    public class PermissionGroupDefinition
    {
        public string Name { get; }
        public LocalizableString DisplayName { get; }
        public List<PermissionDefinition> Permissions { get; } = new List<PermissionDefinition>();

        public PermissionGroupDefinition(string name, LocalizableString displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public PermissionDefinition AddPermission(string name, LocalizableString displayName)
        {
            var permission = new PermissionDefinition(name, displayName);
            Permissions.Add(permission);
            return permission;
        }

        public List<PermissionDefinition> GetPermissionsWithChildren()
        {
            return Permissions.SelectMany(permission => permission.GetSelfAndDescendants()).ToList();
        }
    }

    public class PermissionDefinition : IHasSimpleStateCheckers<PermissionDefinition>
    {
        public string Name { get; }
        public LocalizableString DisplayName { get; }
        public List<PermissionDefinition> Children { get; } = new List<PermissionDefinition>();
        public List<ISimpleStateChecker<PermissionDefinition>> StateCheckers { get; } = new List<ISimpleStateChecker<PermissionDefinition>>();

        public PermissionDefinition(string name, LocalizableString displayName)
        {
            Name = name;
            DisplayName = displayName;
        }

        public PermissionDefinition AddChild(string name, LocalizableString displayName)
        {
            var child = new PermissionDefinition(name, displayName);
            Children.Add(child);
            return child;
        }

        internal IEnumerable<PermissionDefinition> GetSelfAndDescendants()
        {
            return Children.SelectMany(child => child.GetSelfAndDescendants()).Prepend(this);
        }
    }

    public class PermissionDefinitionManager : IPermissionDefinitionContext, ISingletonDependency
    {
        private readonly Dictionary<string, PermissionGroupDefinition> _groups = new Dictionary<string, PermissionGroupDefinition>();

        public PermissionDefinitionManager(IEnumerable<PermissionDefinitionProvider> providers)
        {
            var providerList = providers.ToList();
            foreach (var provider in providerList)
            {
                provider.Define(this);
            }
            foreach (var provider in providerList)
            {
                provider.PostDefine(this);
            }
        }

        public IReadOnlyCollection<PermissionGroupDefinition> Groups => _groups.Values;

        public PermissionDefinition GetOrNull(string name)
        {
            // Where two permissions share a name, this stub returns the first one found. ABP
            // instead throws while building the definitions when a permission name repeats.
            return _groups.Values.SelectMany(group => group.GetPermissionsWithChildren()).FirstOrDefault(permission => permission.Name == name);
        }

        PermissionGroupDefinition IPermissionDefinitionContext.AddGroup(string name, LocalizableString displayName)
        {
            var group = new PermissionGroupDefinition(name, displayName);
            // A repeated group name throws ArgumentException from Dictionary.Add in this stub,
            // where ABP throws an AbpException that names the existing group.
            _groups.Add(name, group);
            return group;
        }

        PermissionGroupDefinition IPermissionDefinitionContext.GetGroup(string name)
        {
            // An unknown group name throws KeyNotFoundException here, where ABP throws an
            // AbpException saying that no group has that name.
            return _groups[name];
        }
    }
}
