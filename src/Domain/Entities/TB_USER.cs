/*
 * USERID is the key and REGISTRO a separate int; USERNIVEL is an int level like the Level of the
 * session models.
 */
using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    public class TB_USER
    {
        [Key]
        public int USERID { get; set; }
        public int REGISTRO { get; set; }
        public string USERLOGIN { get; set; } = string.Empty;
        public string USERPASS { get; set; } = string.Empty;
        public string USERNOME { get; set; } = string.Empty;
        public int USERNIVEL { get; set; }
    }
}
