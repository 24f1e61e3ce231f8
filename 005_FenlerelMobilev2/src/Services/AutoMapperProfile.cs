/*
 * Maps a Json.NET JValue to its raw underlying Value, so AutoMapper turns JSON leaf values into
 * plain CLR objects.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;

namespace Fenlerel.Mobile.v2.Services
{
    public class AutoMapperProfile: Profile
    {
        public AutoMapperProfile()
            : base()
        {
            var exp = CreateMap<JValue, object>();
            exp.ForAllMembers(o => o.Condition((source, destination, member) =>
            {
                return member != null;
            }));
            exp.ConvertUsing(source => source.Value);
        }
    }
}
