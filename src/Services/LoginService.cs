/*
 * Authenticates users against the TB_USER table and issues signed JWTs describing the session,
 * with a separate entry point for mobile and web callers. A login looks up the user by login name,
 * encrypts the supplied password with HandleThePassword and compares it with the stored USERPASS,
 * then builds a session object from the row and the caller's environment and turns it into a
 * token. The JWT settings are read once from configuration in the constructor and reused by every
 * token. Failures come back inside ApiDataService rather than as exceptions. It also lists a
 * user's menu permissions by record number.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;

namespace PRINOVEL.Services
{
    public class LoginService : ILoginService
    {
        #region "Properties"

        /// <summary>
        /// Signing secret, issuer and audience come from the JwtSettings section; if a key is
        /// absent the IConfiguration indexer returns null and the field stays null.
        /// </summary>
        private readonly string _jwtSecret;
        private readonly string _issuer;
        private readonly string _audience;

        #endregion

        #region "Objetos e Construct"

        private readonly AppDbContextRaldaren _context;

        public LoginService(AppDbContextRaldaren context, IConfiguration configuration)
        {
            _context = context;
            _jwtSecret = configuration["JwtSettings:Secret"];
            _issuer = configuration["JwtSettings:Issuer"];
            _audience = configuration["JwtSettings:Audience"];
        }

        #endregion

        #region "Obter Dados do Login"

        //Consultar dados de login do Id do usuario na tabela TB_USER
        public async Task<TB_USER> LoginGetByAsync(int UserID)
        {
            // Looks the user up by USERID, whereas GetUserByRecordAsync uses REGISTRO; returns
            // null when no row matches.
            return await _context.TB_USER.FirstOrDefaultAsync(x => x.USERID == UserID);
        }

        public async Task<TB_USER> LoginGetUserLoginAsync(string userlogin)
        {
            try
            {
                // A missing login yields null rather than an exception; only database failures
                // reach the catch below.
                var result = await _context.TB_USER.FirstOrDefaultAsync(x => x.USERLOGIN == userlogin);
                return result;
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and LoginPostAsync later
                // surfaces this wrapper's message as its error text.
                Console.WriteLine("Erro ao buscar o usuário: " + e.Message);
                // Lançar uma exceção mais específica
                throw new ApplicationException("Ocorreu um erro ao tentar fazer login no sistema. Por favor, tente novamente mais tarde.", e);
            }
        }

        //Consultar dados de login pelo registro do usuario na tabela TB_USER
        public async Task<TB_USER> GetUserByRecordAsync(int record)
        {
            try
            {
                // Matches on REGISTRO, the same value placed in the token's Id claim, so callers
                // holding that Id resolve users here.
                var result = await _context.TB_USER.FirstOrDefaultAsync(x => x.REGISTRO == record);
                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine("Erro ao buscar o usuário: " + e.Message);
                throw new ApplicationException("Ocorreu um erro ao tentar fazer login no sistema. Por favor, tente novamente mais tarde.", e);
            }
        }

        #endregion

        #region Metodos com retorno ApiDataService assincronos
        //Fazer o Login do usuario
        public async Task<ApiDataService<string>> LoginPostAsync(UserMobile user)
        {
            try
            {
                // Any ApplicationException thrown by the lookup is caught at the end of this
                // method and returned as an error result, not rethrown.
                var reg = await LoginGetUserLoginAsync(user.Username);

                // An unknown login gets the same message as a wrong password, so the response does
                // not reveal which part failed.
                if (reg == null)
                {
                    return new ApiDataService<string>()
                    {
                        IsError = true,
                        MessageError = "Erro de login e senha."
                    };
                }

                // In both branches the supplied password is passed through HandleThePassword.Crypt
                // and compared with USERPASS, so the stored value is expected in the encrypted
                // form Crypt produces.
                if (!HandleThePassword.IsCripted(user.Password))
                {
                    string encriptedPassword = HandleThePassword.Crypt(user.Password);
                    if (encriptedPassword != reg.USERPASS)
                    {
                        return new ApiDataService<string>()
                        {
                            IsError = true,
                            MessageError = "Erro de login e senha."
                        };
                    }
                }
                else
                {
                    if (HandleThePassword.Crypt(user.Password) != reg.USERPASS)
                    {
                        return new ApiDataService<string>()
                        {
                            IsError = true,
                            MessageError = "Erro de login e senha"
                        };
                    }
                }

                // The session carries REGISTRO rather than USERID as its Id; the environment comes
                // from the request, not the database.
                var session = new UserSessionMobile()
                {
                    Id = Convert.ToInt32(reg.REGISTRO),
                    Name = reg.USERNOME,
                    Level = reg.USERNIVEL,
                    Environment = user.Environment,
                    DateTime = DateTime.UtcNow
                };

                var result = await CreateTokenAsync(session);

                // On success only Data is set; the web overload additionally sets IsError false
                // and a success message.
                return new ApiDataService<string>()
                {
                    Data = result
                };
            }
            catch (Exception e)
            {
                // Any failure, including token creation, is flattened into an error result
                // carrying just the exception message.
                return new ApiDataService<string>()
                {
                    IsError = true,
                    MessageError = e.Message
                };
            }
        }

        //Fazer o Login do usuario
        public async Task<ApiDataService<string>> LoginPostAsync(UserWeb user)
        {
            try
            {
                var reg = await LoginGetUserLoginAsync(user.Username);

                if (reg == null)
                {
                    return new ApiDataService<string>()
                    {
                        IsError = true,
                        MessageError = "Erro de login e senha."
                    };
                }

                // Same check as the mobile overload, but each mismatch branch returns a different
                // message, so the web client can tell which branch rejected the password.
                if (!HandleThePassword.IsCripted(user.Password))
                {
                    string encriptedPassword = HandleThePassword.Crypt(user.Password);
                    if (encriptedPassword != reg.USERPASS)
                    {
                        return new ApiDataService<string>()
                        {
                            IsError = true,
                            MessageError = "Falha não conhecida 0001."
                        };
                    }
                }
                else
                {
                    if (HandleThePassword.Crypt(user.Password) != reg.USERPASS)
                    {
                        return new ApiDataService<string>()
                        {
                            IsError = true,
                            MessageError = "Ocorreu um erro durante o login!"
                        };
                    }
                }

                // Identical to the mobile session except for its type, which picks the matching
                // CreateTokenAsync overload.
                var session = new UserSessionWeb()
                {
                    Id = Convert.ToInt32(reg.REGISTRO),
                    Name = reg.USERNOME,
                    Level = reg.USERNIVEL,
                    Environment = user.Environment,
                    DateTime = DateTime.UtcNow
                };

                var result = await CreateTokenAsync(session);

                return new ApiDataService<string>()
                {
                    Data = result,
                    IsError = false,
                    MessageError = "Login realizado com sucesso!"
                };
            }
            catch (Exception e)
            {
                return new ApiDataService<string>()
                {
                    IsError = true,
                    MessageError = e.Message
                };
            }
        }
        #endregion

        #region "Propriedades"

        private UserSessionMobile sessionMobile { get; set; }

        #endregion

        #region Criar Token retorno Método Assincrono

        //Adicionar Nivel de Acesso e Ambiente ao Token
        private async Task<string> CreateTokenAsync(UserSessionMobile userSession)
        {
            // Every claim value is prefixed with its label, e.g. a session with Id 42 and
            // Environment cast to 3 yields sub "Id:42" and Environment "Environment:3", so a
            // reader of the token must strip the prefix before parsing. Jti is a fresh GUID,
            // making each issued token distinct.
            List<Claim> claims = new()
            {
                new Claim(JwtRegisteredClaimNames.Sub, string.Format("Id:{0}", userSession.Id.ToString())),
                new Claim("unique_name", string.Format("Name:{0}", userSession.Name)),
                new Claim("Level", string.Format("Level:{0}", userSession.Level)),
                new Claim("Environment", string.Format("Environment:{0}", ((int)userSession.Environment).ToString())),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
            };

            var identityClaims = new ClaimsIdentity(claims);

            // The key is the UTF-8 bytes of the configured secret, so any validator must use the
            // same secret string and HMAC-SHA256.
            var securityKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtSecret));

            var signingCredentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);

            // The token expires two hours after creation, measured in UTC.
            var token = new JwtSecurityToken(
                issuer: _issuer,
                audience: _audience,
                claims: identityClaims.Claims,
                expires: DateTime.UtcNow.AddHours(2),
                signingCredentials: signingCredentials
            );

            var tokenHandler = new JwtSecurityTokenHandler();
            // Token creation is synchronous; Task.FromResult only wraps the string to fit the
            // async signature.
            return await Task.FromResult(tokenHandler.WriteToken(token));
        }

        //Adicionar Nivel de Acesso e Ambiente ao Token
        private async Task<string> CreateTokenAsync(UserSessionWeb userSession)
        {
            // Builds the same claim layout as the mobile overload, so both client types produce
            // interchangeable tokens.
            List<Claim> claims = new()
            {
                new Claim(JwtRegisteredClaimNames.Sub, string.Format("Id:{0}", userSession.Id.ToString())),
                new Claim("unique_name", string.Format("Name:{0}", userSession.Name)),
                new Claim("Level", string.Format("Level:{0}", userSession.Level)),
                new Claim("Environment", string.Format("Environment:{0}", ((int)userSession.Environment).ToString())),
                new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString())
            };

            var identityClaims = new ClaimsIdentity(claims);

            var securityKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtSecret));

            var signingCredentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);

            var token = new JwtSecurityToken(
                issuer: _issuer,
                audience: _audience,
                claims: identityClaims.Claims,
                expires: DateTime.UtcNow.AddHours(2),
                signingCredentials: signingCredentials
            );

            var tokenHandler = new JwtSecurityTokenHandler();
            return await Task.FromResult(tokenHandler.WriteToken(token));
        }

        #endregion

        /// <summary>
        /// The id argument is a record number (REGISTRO), translated to USERID before querying
        /// permissions.
        /// </summary>
        public async Task<List<PermissaoUsuarioDto>> GetItemsMenuUsersAsync(int id)
        {
            try
            {
                var reg = await this.GetUserByRecordAsync(id);

                if (reg == null)
                {
                    // Thrown only to be caught below, so an unknown record returns an empty list
                    // instead of failing.
                    throw new ArgumentException("ID do usuário inválido", nameof(id));
                }

                // Using LINQ method syntax for better formatting
                var result = await _context.PermissaoUsuario
                    .Where(x => x.IdUsuario == reg.USERID)
                    .GroupBy(p => p.IdCod)
                    .Select(g => new PermissaoUsuarioDto
                    {
                        IdCod = g.Key,
                        IdRegistro = g.Min(p => p.IdRegistro),
                        IdUsuario = g.Min(p => p.IdUsuario),
                        IdPermissao = g.Min(p => p.IdPermissao),
                        Nivel = g.Min(p => p.Nivel)
                    })
                    .OrderBy(r => r.IdCod)
                    .ToListAsync();

                return result ?? new List<PermissaoUsuarioDto>();
            }
            catch (ArgumentException)
            {
                // Only the unknown-user case lands here; the ApplicationException wrapper from
                // GetUserByRecordAsync is not an ArgumentException and propagates.
                return new List<PermissaoUsuarioDto>();
            }
            catch (InvalidOperationException)
            {
                // Query and other errors are rethrown unchanged, keeping their stack trace, so
                // callers see them directly.
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
