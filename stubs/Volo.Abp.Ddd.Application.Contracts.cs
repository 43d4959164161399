// Stand-in for ABP's package Volo.Abp.Ddd.Application.Contracts, which the NuGet registry here
// does not serve: only the types that the Weighbridge contracts use, with no members beyond theirs.
using Volo.Abp.Modularity;

namespace Volo.Abp.Application
{
    public class AbpDddApplicationContractsModule : AbpModule
    {
    }
}

namespace Volo.Abp.Application.Dtos
{
    public interface ISortedResultRequest
    {
        string Sorting { get; set; }
    }

    public class PagedAndSortedResultRequestDto
    {
    }

    public class EntityDto<TKey>
    {
        public TKey Id { get; set; }
    }

    public class FullAuditedEntityDto<TKey> : EntityDto<TKey>
    {
    }

    public class ListResultDto<T>
    {
    }
}

namespace Volo.Abp.Application.Services
{
    public interface IApplicationService
    {
    }

    public interface IReadOnlyAppService<TGetOutputDto, TKey, TGetListInput> : IApplicationService
    {
    }

    public interface ICrudAppService<TEntityDto, TKey, TGetListInput, TCreateInput, TUpdateInput> : IReadOnlyAppService<TEntityDto, TKey, TGetListInput>
    {
    }
}
