/*
 * Defines a tab view, derived from OngletFiche, whose only behaviour here is building its Avalonia
 * control tree when constructed.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Animation;
using Avalonia.Animation.Easings;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Mail;
using System.Net.Security;
using DalsaLix.ViewModels;
using DalsaLix.Models;
using Dapper;
using ClosedXML.Excel;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using PdfSharp.Drawing;
using UglyToad.PdfPig;
using UglyToad.PdfPig.DocumentLayoutAnalysis.TextExtractor;
using UglyToad.PdfPig.DocumentLayoutAnalysis.PageSegmenter;
using Npgsql;

namespace DalsaLix.Views
{
    public partial class OngletChantierFacturesClients : OngletFiche
    {
        public OngletChantierFacturesClients()
        {
            // Builds the layout from the view's markup; any later constructor code that touches
            // named controls must come after this call.
            InitializeComponent();
        }
    }
}
