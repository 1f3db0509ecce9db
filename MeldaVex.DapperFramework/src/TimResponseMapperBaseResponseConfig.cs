/*
 * Registers an AutoMapper map from TimResponse to BaseResponse that turns the integer error code
 * into the string StatusCode and copies StatusMessage across.
 */
using AutoMapper;
using MeldaVex.DapperFramework.Helper;

namespace MeldaVex.DapperFramework
{

    public class TimResponseMapperBaseResponseConfig : Profile
    {
        public TimResponseMapperBaseResponseConfig()
        {
            CreateMap<TimResponse, BaseResponse>()
            .ForMember(d => d.StatusCode, opt =>
            {
                opt.MapFrom(s => GetErrorCode(s.ErrorCode));
            })
             .ForMember(d => d.StatusMessage, opt =>
             {
                 opt.MapFrom(s => s.StatusMessage);
             });
        }

        /// <summary>
        /// Returns the code as decimal text, for example 0 gives "0" and 70107 gives "70107".
        /// </summary>
        private string GetErrorCode(int code)
        {
            if (code == 0)
                return "0";
            else
                return code.ToString();
        }
    }
}
