using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    /// <summary>
    /// One entry or exit of a gate record.
    /// </summary>
    public class PortariaEvento
    {
        [Key]
        public int EVENTOID { get; set; }
        public int REGISTROID { get; set; }
        public DateTime DATAEVENTO { get; set; }
    }
}
