/*
 * Registers AutoMapper by scanning every assembly already loaded in the current app domain for
 * profiles such as ViewNodeDtoProfile.
 */
using Microsoft.Extensions.DependencyInjection;
using System;

namespace Scada.Web.Extensions;

public static class AutoMapperExt
{
    public static IServiceCollection AddAutoMapper(this IServiceCollection service)
    {
        service.AddAutoMapper(AppDomain.CurrentDomain.GetAssemblies());
        return service;
    }
}
