using System;
using System.Data;
using System.Drawing.Printing;
using System.Text;
using C1.Win.FlexReport;
using C1.Win.C1Document;

namespace ExampleBugFlexReport
{
    /// <summary>
    /// Repro: a Detail textbox with AutoShrinkFont, a maximum font below 10 and CanGrow prints with
    /// two unwanted line breaks.
    /// </summary>
    class Program
    {
        //bug di Flexreport, quando si stampa eseguire su Textbox nel Section Detail con la propritò AutoShrinkFont = true e con AutoShrinkFontMax un font minore di 10 e CanGrow = true.
        //l'output della stampa ottiene due salti riga indesiderati.
        static void Main(string[] args)
        {
            //carica un datatable di esempio con costruzione strato da file xml e lo carica nella collezione dati
            DataTable dsTemp = new DataTable("ChiusuraTurno");
            // The schema is read first so that ReadXml fills typed columns instead of inferring
            // them.
            dsTemp.ReadXmlSchema("Example.xml");
            dsTemp.ReadXml("Example.xml");
            //nome della stampante da usare
            string strStampante = "EPSON TM-T20II Receipt5";
            //crea l'oggetto dove verrano messe le informazioni e il layout della stampa
            C1FlexReport rptPrint = new C1FlexReport();
            //carica il layout registrato in un file xml con nome rptPosChiusuraTurno80
            rptPrint.Load(@"rptPosChiusuraTurno80.xml", "rptPosChiusuraTurno80");
            //le sorce viene lasciato volutamente empty sarà fatto il binding con un ds
            rptPrint.DataSource.RecordSource = "";
            //crea il recordset con il ds di questa transizione
            rptPrint.DataSource.Recordset = dsTemp.DefaultView;
            //verifca se il layout della stampa ha la propietà di paper size custom
            if (rptPrint.Layout.PaperSize == PaperKind.Custom && rptPrint.Layout.ColumnLayout != ColumnLayoutEnum.BandTopToBottom)
            {
                //misura dell altezza della stampa sulla base del contenuto
                double dblMaxHeight = 0;
                // A second report instance is rendered only to measure content, so the
                // PrintSection handler and its render pass leave rptPrint untouched.
                using (var rpt = new C1FlexReport())
                {
                    // It must load the same file and report name and bind the same view as
                    // rptPrint, otherwise the measured height would not match the printed content.
                    rpt.Load(@"rptPosChiusuraTurno80.xml", "rptPosChiusuraTurno80");
                    rpt.DataSource.RecordSource = "";
                    //crea il recordset con il ds di questa transizione
                    rpt.DataSource.Recordset = dsTemp.DefaultView;
                    //aggiunge i margini superiore e inferiore del layout
                    dblMaxHeight = rpt.Layout.MarginTop + rpt.Layout.MarginBottom;
                    //registra un gestore che somma l'altezza di ogni sezione visibile stampata
                    rpt.PrintSection += (sender, e) =>
                    {
                        // The cast yields null if the sender is not a C1FlexReport, in which case
                        // nothing is added.
                        var rptSender = sender as C1FlexReport;
                        if (!(rptSender is null))
                        {
                            // Hidden sections still raise PrintSection, so only visible ones add
                            // their RenderHeight; with no data rows the total is just the margins
                            // plus header and footer sections.
                            var currentSection = rptSender.Sections[e.Section];
                            if (currentSection.Visible)
                                dblMaxHeight += currentSection.RenderHeight;
                        }
                    };
                    rpt.Render();
                    // The height measured on the throwaway report becomes the page height of the
                    // report actually printed, so this must run before rptPrint.Render below or
                    // the page keeps its layout height.
                    rptPrint.Layout.CustomHeight = dblMaxHeight;
                }
            }
            //controlla se il valore ritornato dalla proprietà di ritorno è null
            if (rptPrint.DefaultPrintOptions.PrinterSettings == null)
            {
                //crea un nuovo oggetto printer settings dove vengono messe le propietà della stampante
                rptPrint.DefaultPrintOptions.PrinterSettings = new PrinterSettings();
            }
            //aggiunge il nome di stampatnte 
            rptPrint.DefaultPrintOptions.PrinterSettings.PrinterName = strStampante;
            //imposta il numero di copie delle stampa per la stampante, la proprietà copies è di tipo short, intero con segno di 16 bit
            rptPrint.DefaultPrintOptions.PrinterSettings.Copies = 1;
            //imposta l'orientameto default della stampa della stampante in modo da rispettare le impostazioni di pagina del report
            rptPrint.DefaultPrintOptions.PrinterSettings.DefaultPageSettings.Landscape = rptPrint.PageSettings.Landscape;
            //esegue il rendering del report 
            rptPrint.Render();
            //verifica se il layout ha la proprietà di paper size custom per settare il formato della pagina
            if (rptPrint.Layout.PaperSize == PaperKind.Custom)
            {
                //trasforma le altezze e larghezze della pagina in centesimi di pollice per adeguarle ai formati della stampante
                int intHeight = (int)(rptPrint.PageSettings.Height.Convert(UnitTypeEnum.Inch) * 100);
                // System.Drawing.PaperSize takes width and height in hundredths of an inch, so a
                // 3.15 inch wide page becomes 315; the cast truncates rather than rounds.
                int intWidth = (int)(rptPrint.PageSettings.Width.Convert(UnitTypeEnum.Inch) * 100);
                //aggiunge i dati di caratterizzazione per il formato della pagina in stampa
                rptPrint.DefaultPrintOptions.PrinterSettings.DefaultPageSettings.PaperSize = new PaperSize(rptPrint.PageSettings.PaperSize.ToString(),
                    intWidth, intHeight);
            }
            //stampa il documento con le opzioni definite precedentemente
            rptPrint.Print(rptPrint.DefaultPrintOptions.PrinterSettings);
        }
    }
}
