/*
 * Declares login and user lookups. Unlike the other services, the user and menu lookups return
 * plain values instead of ApiDataService, and login is overloaded for mobile and web user models,
 * both yielding a string.
 */
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface ILoginService
    {
        Task<TB_USER> LoginGetByAsync(int UserID);
        Task<ApiDataService<string>> LoginPostAsync(UserMobile user);
        Task<ApiDataService<string>> LoginPostAsync(UserWeb user);
        Task<List<PermissaoUsuarioDto>> GetItemsMenuUsersAsync(int id);
        Task<TB_USER> LoginGetUserLoginAsync(string userlogin);
        Task<TB_USER> GetUserByRecordAsync(int record);
    }
}
