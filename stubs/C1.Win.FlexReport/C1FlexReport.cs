// Stand-in for the report engine (C1.Win.FlexReport, C1.Win.C1Document) with only the members that
// Program.cs calls, and for the receipt printer: Print writes what it would print to standard output.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.Linq;
using System.Xml.Linq;
using C1.Win.C1Document;

namespace C1.Win.C1Document
{
    public enum UnitTypeEnum { Twip, Inch }

    /// <summary>A length kept in twips.</summary>
    public struct Unit
    {
        public double Twips;
        public double Convert(UnitTypeEnum unit) => unit == UnitTypeEnum.Inch ? Twips / 1440 : Twips;
    }
}

namespace C1.Win.FlexReport
{
    public enum ColumnLayoutEnum { TopToBottom, BandTopToBottom }
    public enum SectionTypeEnum { Header, Detail, Footer }

    /// <summary>The report's page; lengths in twips.</summary>
    public class Layout
    {
        public PaperKind PaperSize;
        public ColumnLayoutEnum ColumnLayout;
        public double MarginTop, MarginBottom, CustomHeight;
        internal bool Landscape;
        internal double Width;
    }

    public class Section
    {
        public bool Visible;
        public double RenderHeight;
        internal double Height;
        internal List<XElement> Fields;
    }

    public class DataSource
    {
        public string RecordSource;
        public DataView Recordset;
    }

    public class PrintOptions
    {
        public PrinterSettings PrinterSettings;
    }

    public class ReportEventArgs : EventArgs
    {
        public SectionTypeEnum Section;
    }

    public class ReportPageSettings
    {
        public bool Landscape;
        public PaperKind PaperSize;
        public Unit Width, Height;
    }

    public class C1FlexReport : IDisposable
    {
        public DataSource DataSource = new DataSource();
        public Layout Layout = new Layout();
        public Dictionary<SectionTypeEnum, Section> Sections = new Dictionary<SectionTypeEnum, Section>();
        public PrintOptions DefaultPrintOptions = new PrintOptions();
        public event EventHandler<ReportEventArgs> PrintSection;
        List<string> printedLines = new List<string>();

        // A custom page is as high as Layout.CustomHeight.
        public ReportPageSettings PageSettings => new ReportPageSettings
        {
            Landscape = Layout.Landscape,
            PaperSize = Layout.PaperSize,
            Width = new Unit { Twips = Layout.Width },
            Height = new Unit { Twips = Layout.CustomHeight }
        };

        /// <summary>Reads report <paramref name="reportName"/> out of the XML file: its layout and sections.</summary>
        public void Load(string fileName, string reportName)
        {
            var report = XDocument.Load(fileName).Root.Elements("Report").First(r => (string)r.Attribute("Name") == reportName);
            double Twips(string name) => (double)report.Attribute(name);
            Layout.PaperSize = Enum.Parse<PaperKind>((string)report.Attribute("PaperSize"));
            Layout.ColumnLayout = Enum.Parse<ColumnLayoutEnum>((string)report.Attribute("ColumnLayout"));
            Layout.Landscape = (bool)report.Attribute("Landscape");
            Layout.Width = Twips("Width");
            Layout.MarginTop = Twips("MarginTop");
            Layout.MarginBottom = Twips("MarginBottom");
            Layout.CustomHeight = Twips("CustomHeight");
            foreach (var section in report.Elements("Section"))
                Sections[Enum.Parse<SectionTypeEnum>((string)section.Attribute("Type"))] = new Section
                {
                    Visible = (bool?)section.Attribute("Visible") ?? true,
                    Height = (double)section.Attribute("Height"),
                    Fields = section.Elements("Field").ToList()
                };
        }

        /// <summary>Raises PrintSection for the header, each row's detail and the footer, hidden ones
        /// included; the fields of the visible ones become the printed lines.</summary>
        public void Render()
        {
            printedLines.Clear();
            foreach (var type in Enum.GetValues<SectionTypeEnum>())
            {
                if (!Sections.TryGetValue(type, out var section))
                    continue;
                var rows = type == SectionTypeEnum.Detail ? DataSource.Recordset.Cast<DataRowView>() : new DataRowView[] { null };
                foreach (var row in rows)
                {
                    var values = section.Fields.Select(f => (string)f.Attribute("Text") ?? row?[(string)f.Attribute("Column")].ToString() ?? "").ToList();
                    // A CanGrow field takes as many lines as its value needs, a character being half
                    // an em of its font wide.
                    var lines = section.Fields.Zip(values, (f, value) => (bool?)f.Attribute("CanGrow") == true
                        ? Math.Ceiling(value.Length * (double)f.Attribute("FontSize") * 10 / (double)f.Attribute("Width")) : 1);
                    section.RenderHeight = section.Height * lines.Append(1).Max();
                    PrintSection?.Invoke(this, new ReportEventArgs { Section = type });
                    if (section.Visible)
                        printedLines.Add(string.Join(" ", values));
                }
            }
        }

        /// <summary>Stands in for the receipt printer.</summary>
        public void Print(PrinterSettings printerSettings)
        {
            var page = printerSettings.DefaultPageSettings;
            Console.WriteLine($"{printerSettings.PrinterName}, copies {printerSettings.Copies}, paper {page.PaperSize.PaperName} " +
                $"{page.PaperSize.Width}x{page.PaperSize.Height}, {(page.Landscape ? "landscape" : "portrait")}");
            printedLines.ForEach(Console.WriteLine);
        }

        public void Dispose() { }
    }
}
