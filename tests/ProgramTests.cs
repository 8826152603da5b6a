/*
 * These tests run the program's entry point against copies of the report and data files in a fresh
 * temporary folder, then check what it writes to standard output. The first output line describes
 * the printer and paper, and each later line is one visible section's text. Each test varies the
 * run through Run, by editing the report text or dropping data rows, and compares the page size it
 * reports.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace ExampleBugFlexReport.Tests
{
    public class ProgramTests
    {
        // Runs Program.Main in a folder holding Example.xml and the report, the report's text
        // changed from one string to another, with the rows kept or dropped; returns what it printed.
        static string[] Run(string from = "Reports", string to = "Reports", bool rows = true)
        {
            // Each call gets a new folder, so one run's edited files never reach another; the
            // folder becomes the current directory before the entry point is invoked.
            var folder = Directory.CreateTempSubdirectory().FullName;
            var report = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "rptPosChiusuraTurno80.xml"));
            // With the default arguments, from equals to, so the report is copied unchanged.
            File.WriteAllText(Path.Combine(folder, "rptPosChiusuraTurno80.xml"), report.Replace(from, to));
            var data = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Example.xml"));
            // When rows is false, every line containing <ChiusuraTurno> is left out of the copied
            // data.
            File.WriteAllLines(Path.Combine(folder, "Example.xml"), Array.FindAll(data, l => rows || !l.Contains("<ChiusuraTurno>")));
            var output = new StringWriter();
            Console.SetOut(output);
            Directory.SetCurrentDirectory(folder);
            Assembly.Load("ExampleBugFlexReport").EntryPoint.Invoke(null, new object[] { new string[0] });
            // Empty entries are removed, so blank lines cannot shift the indexes the tests read.
            return output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);
        }

        [Fact]
        public void PrintsTheReceiptOnTheReceiptPrinter()
        {
            var printed = Run();
            Assert.StartsWith("EPSON TM-T20II Receipt5, copies 1, paper Custom", printed[0]);
            Assert.EndsWith("portrait", printed[0]);
            Assert.Equal(new[] { "CHIUSURA TURNO", "Contanti 152.40", "Carta di credito 87.00",
                "Buoni pasto elettronici e cartacei 24.50", "FINE TURNO" }, printed[1..]);
        }

        // Margins 288, header 400, three details of 240 twips (the last grown to two lines), footer 300.
        [Fact]
        public void FitsTheCustomPageToItsContent()
        {
            Assert.Contains("paper Custom 315x135,", Run()[0]);
        }

        /// <summary>
        /// The three cases hide the 300-twip footer, drop the data rows, and switch to band layout.
        /// </summary>
        [Theory]
        [InlineData("Height=\"300\"", "Height=\"300\" Visible=\"false\"", true, "315x114")]
        [InlineData("Reports", "Reports", false, "315x68")]
        [InlineData("TopToBottom", "BandTopToBottom", true, "315x500")]
        public void MeasuresOnlyVisibleSectionsOfACustomNotBandLaidPage(string from, string to, bool rows, string size)
        {
            Assert.Contains($"paper Custom {size},", Run(from, to, rows)[0]);
        }
    }
}
