// Stand-in for the Reportman report engine (Windows, COM): Print writes the metafile's content
// to FileName; no PDF is drawn.
namespace Reportman.Drawing
{
    public class MetaFile
    {
        public string Content { get; set; } = string.Empty;
    }

    public class PrintOutPDF
    {
        public string FileName { get; set; } = string.Empty;
        public bool Compressed { get; set; }

        public void Print(MetaFile metaFile)
        {
            File.WriteAllText(FileName, metaFile.Content);
        }
    }
}
