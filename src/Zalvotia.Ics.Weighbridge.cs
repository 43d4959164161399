/*
 * Declares the application-contracts side of an ABP weighbridge module: the module class, the DTOs
 * for weighing histories, two-weighing records, clients, goods and receiving units, the service
 * interfaces that exchange them, and the permission and feature definitions. Access is tied to one
 * feature. Define registers the permission tree. PostDefine attaches a checker to every permission
 * in the group, so each is enabled only while the Ics.Weighbridge.EnableModule feature is on. That
 * feature defaults to off, so no weighbridge permission is enabled until the feature is switched
 * on. Permission and feature names are built from nested string constants, and GetAll collects
 * them by reflection.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Application;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Reflection;
using Volo.Abp.Application.Services;
using Volo.Abp.Authorization;
using Volo.Abp.Authorization.Permissions;
using Volo.Abp.Features;
using Volo.Abp.Localization;
using Volo.Abp.Modularity;
using Volo.Abp.SimpleStateChecking;
using Volo.Abp.Validation.StringValues;
using Zalvotia.Ics.Weighbridge.Clients.Dtos;
using Zalvotia.Ics.Weighbridge.Features;
using Zalvotia.Ics.Weighbridge.Records.Dtos;

namespace Zalvotia.Ics.Weighbridge
{
    /// <summary>
    /// Carries the same RemoteServiceName as WeighbridgeRemoteServiceConsts, but the two ModuleName
    /// values differ in letter case, so a case-sensitive comparison treats them as different names.
    /// </summary>
    public class ProductionRemoteServiceConsts
    {
        public const string RemoteServiceName = "Weighbridge";
        public const string ModuleName = "Weighbridge";
    }
    /// <summary>
    /// ABP loads the listed modules before this one; the class body is empty, so the module
    /// contributes only that load order and the types in its assembly.
    /// </summary>
    [DependsOn(
    typeof(WeighbridgeDomainSharedModule),
    typeof(AbpDddApplicationContractsModule),
    typeof(AbpAuthorizationModule)
    )]
    public class WeighbridgeApplicationContractsModule : AbpModule
    {

    }
    public class WeighbridgeRemoteServiceConsts
    {
        public const string RemoteServiceName = "Weighbridge";
        public const string ModuleName = "weighbridge";
    }
}

namespace Zalvotia.Ics.Weighbridge.Records.Dtos
{
    /// <summary>
    /// Incoming shape of a weighing history entry: the same fields as WeighbridgeHistoryDto,
    /// without the Id and the RecordId link.
    /// </summary>
    [Serializable]
    public class CreateUpdateWeighbridgeHistoryDto
    {
        public Guid ClientId { set; get; }
        public string DeviceNo { set; get; }
        public string VehicleNo { set; get; }
        public DateTime ServerTime { set; get; }
        public DateTime RecordTime { set; get; }
        public string VehicleNoImage { set; get; }
        public double Weight { set; get; }
        public string Image { set; get; }
    }



    public class GoodsNameWeightReportDto
    {
        public string GoodsName { set; get; }
        public double Weight { set; get; }
    }


    /// <summary>
    /// Sorting satisfies ISortedResultRequest; both time bounds are nullable, so either can be left
    /// unset.
    /// </summary>
    public class GoodsNameWeightRequestDto : ISortedResultRequest
    {
        public DateTime? StartTime { set; get; }
        public DateTime? EndTime { set; get; }
        public string Sorting { get; set; }
    }

    /// <summary>
    /// Holds only the manually entered fields of WeighbridgeRecordDto; the record service's
    /// UpdateAsync takes this type, so weighing data cannot be changed through it.
    /// </summary>
    public class UpdateWeighbridgeRecordDto
    {
        public string DriverPhone { set; get; }
        public string GoodsName { set; get; }
        public string Specifications { set; get; }
        public string ForwardingUnit { set; get; }
        public string ReceivingUnit { set; get; }
        public int State { set; get; }

    }

    [Serializable]
    public class WeighbridgeGoodsNameWeightReportDto
    {
        public string GoodsName { set; get; }
        public double All { set; get; }
        public double Year { set; get; }
        public double Quarter { set; get; }
        public double Month { set; get; }

    }
    [Serializable]
    public class WeighbridgeHistoryDto : EntityDto<Guid>
    {
        public Guid ClientId { set; get; }
        public string DeviceNo { set; get; }
        public string VehicleNo { set; get; }
        public DateTime ServerTime { set; get; }
        public DateTime RecordTime { set; get; }
        public string VehicleNoImage { set; get; }
        public double Weight { set; get; }
        public string Image { set; get; }
        /// <summary>
        /// Nullable, so a history entry can exist with no linked record.
        /// </summary>
        public Guid? RecordId { get; set; }

    }



    /// <summary>
    /// A record pairs two weighings of one vehicle, kept in parallel field sets suffixed 1 and 2,
    /// followed by the entered goods details; HistoryId and SourceId are plain Guids and so can
    /// never be null.
    /// </summary>
    [Serializable]
    public class WeighbridgeRecordDto : EntityDto<Guid>
    {
        public Guid ClientId { set; get; }
        public string DeviceNo { set; get; }
        public string VehicleNo { set; get; }
        //称毛信息
        public DateTime ServerTime1 { set; get; }
        public DateTime RecordTime1 { set; get; }
        public string VehicleNoImage1 { set; get; }
        public double Weight1 { set; get; }
        public string Image1 { set; get; }
        //称皮信息
        public DateTime ServerTime2 { set; get; }
        public DateTime RecordTime2 { set; get; }
        public string VehicleNoImage2 { set; get; }
        public double Weight2 { set; get; }
        public string Image2 { set; get; }
        //录入物料信息
        public string DriverPhone { set; get; }
        public string GoodsName { set; get; }
        public string Specifications { set; get; }
        public string ForwardingUnit { set; get; }
        public string ReceivingUnit { set; get; }
        public int State { set; get; }
        public Guid HistoryId { set; get; }

        public Guid SourceId { get; set; }



    }








    /// <summary>
    /// Paging and sorting come from PagedAndSortedResultRequestDto; every added filter is nullable
    /// or a reference type, so each can be left unset.
    /// </summary>
    public class WeighbridgeRecordRequestDto : PagedAndSortedResultRequestDto
    {
        public Guid? ClientId { set; get; }
        public string VehicleNo { set; get; }
        public string GoodsName { set; get; }
        public string ForwardingUnit { set; get; }
        public string ReceivingUnit { set; get; }
        public DateTime? StartTime { set; get; }
        public DateTime? EndTime { set; get; }

    }
}

namespace Zalvotia.Ics.Weighbridge.Permissions
{
    /// <summary>
    /// One instance is shared by every weighbridge permission and stores only the feature name; it
    /// resolves IFeatureChecker from the context's service provider on each call, so the result
    /// follows the feature values current at that moment.
    /// </summary>
    public class WeighbridgeEnableSimpleStateChecker : ISimpleStateChecker<PermissionDefinition>
    {
        string _featureName;
        public WeighbridgeEnableSimpleStateChecker(string featureName)
        {
            _featureName = featureName;
        }
        public async Task<bool> IsEnabledAsync(SimpleStateCheckerContext<PermissionDefinition> context)
        {
            return await context.ServiceProvider.GetRequiredService<IFeatureChecker>().IsEnabledAsync(_featureName);
        }
    }
    public class WeighbridgePermissionDefinitionProvider : PermissionDefinitionProvider
    {
        /// <summary>
        /// ABP runs PostDefine after every provider's Define, so the group and all its permissions
        /// already exist here; GetPermissionsWithChildren includes nested permissions, so Create,
        /// Update and Delete get the checker as well as their parents.
        /// </summary>
        public override void PostDefine(IPermissionDefinitionContext context)
        {
            var weighbridgeGroup = context.GetGroup(WeighbridgePermissions.GroupName);
            var enableChecker = new WeighbridgeEnableSimpleStateChecker(WeighbridgeFeatures.EnableModule);
            foreach (PermissionDefinition permission in weighbridgeGroup.GetPermissionsWithChildren())
            {
                permission.StateCheckers.Add(enableChecker);
            }

        }

        /// <summary>
        /// Builds three top-level permissions under one group, each with children; for example
        /// WeighbridgeRecord.Update resolves to Weighbridge.WeighbridgeRecord.Update.
        /// </summary>
        public override void Define(IPermissionDefinitionContext context)
        {
            var weighbridgeGroup = context.AddGroup(WeighbridgePermissions.GroupName, L("Permission:Weighbridge"));
            // Record
            var records = weighbridgeGroup.AddPermission(WeighbridgePermissions.WeighbridgeRecord.Default, L("Permission:WeighbridgeRecord"));
            records.AddChild(WeighbridgePermissions.WeighbridgeRecord.Create, L("Permission:Create"));
            records.AddChild(WeighbridgePermissions.WeighbridgeRecord.Update, L("Permission:Update"));
            records.AddChild(WeighbridgePermissions.WeighbridgeRecord.Delete, L("Permission:Delete"));

            // Client
            var clients = weighbridgeGroup.AddPermission(WeighbridgePermissions.WeighbridgeClient.Default, L("Permission:WeighbridgeClient"));
            clients.AddChild(WeighbridgePermissions.WeighbridgeClient.Create, L("Permission:Create"));
            clients.AddChild(WeighbridgePermissions.WeighbridgeClient.Update, L("Permission:Update"));
            clients.AddChild(WeighbridgePermissions.WeighbridgeClient.Delete, L("Permission:Delete"));

            //Report
            var reports = weighbridgeGroup.AddPermission(WeighbridgePermissions.Reports.Default, L("Permission:Reports"));
            reports.AddChild(WeighbridgePermissions.Reports.GoodsNameWeight, L("Permission:GoodsNameWeightReport"));

        }
        /// <summary>
        /// Wraps a resource key as a LocalizableString bound to WeighbridgeResource, to be turned
        /// into text later for the current culture.
        /// </summary>
        private static LocalizableString L(string name)
        {
            return LocalizableString.Create<Localization.WeighbridgeResource>(name);
        }
    }
    public class WeighbridgePermissions
    {
        public const string GroupName = "Weighbridge";
        
        /// <summary>
        /// GetPublicConstantsRecursively also walks the nested classes, so the result holds
        /// GroupName itself plus every nested name, including those of WeighbridgeGoods and
        /// WeighbridgeReceivingUnit.
        /// </summary>
        public static string[] GetAll()
        {
            return ReflectionHelper.GetPublicConstantsRecursively(typeof(WeighbridgePermissions));
        }

        public class WeighbridgeRecord
        {
            /// <summary>
            /// Each nested name builds on its Default, which builds on GroupName, so renaming
            /// GroupName renames every permission, and grants stored under the old names would no
            /// longer match.
            /// </summary>
            public const string Default = GroupName + ".WeighbridgeRecord";
            public const string Update = Default + ".Update";
            public const string Create = Default + ".Create";
            public const string Delete = Default + ".Delete";
        }
        public class WeighbridgeClient
        {
            public const string Default = GroupName + ".WeighbridgeClient";
            public const string Update = Default + ".Update";
            public const string Create = Default + ".Create";
            public const string Delete = Default + ".Delete";
        }
        public class WeighbridgeGoods
        {
            public const string Default = GroupName + ".WeighbridgeGoods";
            public const string Update = Default + ".Update";
            public const string Create = Default + ".Create";
            public const string Delete = Default + ".Delete";
        }
        public class WeighbridgeReceivingUnit
        {
            public const string Default = GroupName + ".WeighbridgeReceivingUnit";
            public const string Update = Default + ".Update";
            public const string Create = Default + ".Create";
            public const string Delete = Default + ".Delete";

        }


    
        public class Reports
        {
            public const string Default = GroupName + ".Reports";
            public const string GoodsNameWeight = Default + ".GoodsNameWeight";
        }
    }
}


namespace Zalvotia.Ics.Weighbridge.Features
{
    public class WeighbridgeFeatureDefinitionProvider : FeatureDefinitionProvider
    {
        public override void Define(IFeatureDefinitionContext context)
        {

            var weighbridgeGroup = context.AddGroup(WeighbridgeFeatures.GroupName, L("Weighbridge"));

            // The default value is false.ToString(), the text False, which the toggle type reads
            // as off; isVisibleToClients lets front ends read the flag, and isAvailableToHost lets
            // it apply on the host side too.
            weighbridgeGroup.AddFeature(WeighbridgeFeatures.EnableModule, false.ToString(), L("Feature:EnableModule"), L("Feature:EnableModuleDescription"), new ToggleStringValueType()
                                        , isVisibleToClients: true
                                        , isAvailableToHost: true);
        }

        private static LocalizableString L(string name)
        {
            return LocalizableString.Create<Localization.WeighbridgeResource>(name);
        }
    }

    public class WeighbridgeFeatures
    {
        public const string GroupName = "Ics.Weighbridge";
        /// <summary>
        /// Repeats the GroupName text as a literal prefix instead of concatenating it, so the two
        /// strings must be changed together.
        /// </summary>
        public const string EnableModule = "Ics.Weighbridge.EnableModule";

        /// <summary>
        /// Returns GroupName and EnableModule, the only public constants here.
        /// </summary>
        public static string[] GetAll()
        {
            return ReflectionHelper.GetPublicConstantsRecursively(typeof(WeighbridgeFeatures));
        }
    }
}

namespace Zalvotia.Ics.Weighbridge.Clients.Dtos
{
    [Serializable]
    public class CreateUpdateWeighbridgeClientDto
    {
        public string Name { set; get; }
        public string DeviceNo { set; get; }
        public string Remark { set; get; }
    }
    /// <summary>
    /// Serves as both the create and the update input of IWeighbridgeGoodsAppService.
    /// </summary>
    [Serializable]
    public class CreateUpdateWeighbridgeGoodsDto
    {
        public string Name { set; get; }
        public string Code { set; get; }
        public string Remark { set; get; }
    }
    [Serializable]
    public class CreateUpdateWeighbridgeReceivingUnitDto
    {
        public string Name { set; get; }
        public string Code { set; get; }
        public string Remark { set; get; }
    }
    [Serializable]
    public class WeighbridgeClientDto : FullAuditedEntityDto<Guid>
    {
        public string Name { set; get; }
        public string DeviceNo { set; get; }
        public string Remark { set; get; }
    }
    [Serializable]
    public class WeighbridgeGoodsDto : FullAuditedEntityDto<Guid>
    {
        public string Name { set; get; }
        public string Code { set; get; }
        public string Remark { set; get; }

    }
    [Serializable]
    public class WeighbridgeReceivingUnitDto : FullAuditedEntityDto<Guid>
    {
        public string Name { set; get; }
        public string Code { set; get; }
        public string Remark { set; get; }
    }
}

namespace Zalvotia.Ics.Weighbridge.Clients
{
    /// <summary>
    /// Standard ABP CRUD over goods with Guid keys; GetAllListAsync adds an unpaged list beside the
    /// paged GetListAsync.
    /// </summary>
    public interface IWeighbridgeGoodsAppService : ICrudAppService<WeighbridgeGoodsDto,Guid,PagedAndSortedResultRequestDto, CreateUpdateWeighbridgeGoodsDto,CreateUpdateWeighbridgeGoodsDto>
    {
        Task<ListResultDto<WeighbridgeGoodsDto>> GetAllListAsync();
    }
}
namespace Zalvotia.Ics.Weighbridge.Clients
{
    /// <summary>
    /// Same CRUD pattern as the goods service, with the same unpaged GetAllListAsync.
    /// </summary>
    public interface IWeighbridgeReceivingUnitAppService : ICrudAppService<WeighbridgeReceivingUnitDto, Guid, PagedAndSortedResultRequestDto, CreateUpdateWeighbridgeReceivingUnitDto,CreateUpdateWeighbridgeReceivingUnitDto>
    {
        Task<ListResultDto<WeighbridgeReceivingUnitDto>> GetAllListAsync();
    }
}
namespace Zalvotia.Ics.Weighbridge.Records
{
    /// <summary>
    /// IReadOnlyAppService supplies Get and the paged, filtered GetList; UpdateAsync is the only
    /// write, it accepts only UpdateWeighbridgeRecordDto, and no create or delete is declared.
    /// </summary>
    public interface IWeighbridgeRecordAppService : IReadOnlyAppService<WeighbridgeRecordDto,Guid,WeighbridgeRecordRequestDto>
    {
        Task<WeighbridgeRecordDto> GetCurrentAsync(Guid tenantId);
        Task<WeighbridgeRecordDto> UpdateAsync(Guid id, UpdateWeighbridgeRecordDto input);
        /// <summary>
        /// Takes no filter, unlike GetGoodsNameWeightAsync on the report service, which accepts a
        /// time window and sort order.
        /// </summary>
        Task<ListResultDto<WeighbridgeGoodsNameWeightReportDto>> GetGoodsNameReportListAsync();

    }
}
namespace Zalvotia.Ics.Weighbridge.Records
{
    public interface IWeighbridgeReportAppService:IApplicationService
    {
        Task<ListResultDto<GoodsNameWeightReportDto>> GetGoodsNameWeightAsync(GoodsNameWeightRequestDto input);
    }
}
