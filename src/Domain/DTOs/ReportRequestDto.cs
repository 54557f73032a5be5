/*
 * Named string parameters plus two flags, Preview and GeneratePdf, both false unless set.
 */
namespace Domain.DTOs
{
    public class ReportRequestDto
    {
        public Dictionary<string, string> Parameters { get; set; } = new();
        public bool Preview { get; set; }
        public bool GeneratePdf { get; set; }
    }
}
