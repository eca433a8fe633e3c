/*
 * AutoMapper profile that turns ViewMeta into ViewNodeDto, mapping Id to ViewId and Name to Title;
 * other members with matching names map by convention.
 */
using AutoMapper;
using Scada.CustomDataExt.Models;
using Scada.Web.Dto.View;

namespace Scada.Web.Profiles;

public class ViewNodeDtoProfile : Profile
{
    public ViewNodeDtoProfile()
    {
        CreateMap<ViewMeta, ViewNodeDto>()
            .ForMember(dest => dest.ViewId, opt => opt.MapFrom(src=>src.Id))
            .ForMember(dest => dest.Title, opt => opt.MapFrom(src => src.Name))
            .ForMember(dest => dest.ParentId, opt => opt.MapFrom(src => src.ParentId));
    }
}
