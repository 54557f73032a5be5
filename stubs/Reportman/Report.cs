// Stand-in for the Reportman report engine (Windows, COM), which cannot run here. It holds only
// the members that ReportManagerDesignerService calls: a report is the text of its file, and
// its MetaFile the page content made from it.
using Reportman.Drawing;

namespace Reportman.Reporting
{
    public class Report
    {
        public bool AsyncExecution { get; set; } = true;
        public MetaFile MetaFile { get; private set; } = new MetaFile();

        public void LoadFromFile(string fileName)
        {
            MetaFile = new MetaFile { Content = File.ReadAllText(fileName) };
        }

        public void CreateNew()
        {
            MetaFile = new MetaFile();
        }
    }
}
