/*
 * Tests the mail import screen. Its model splits the queued files into batches capped at 15 MB and
 * writes one unsent .eml per batch. Its view removes the selected file through the trash button,
 * or through the context menu, which replays that button. Both tests feed the model's Fichiers
 * collection. The second test also checks that a rebuilt view still acts on the same model.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Threading;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using DalsaLix.Views;
using MimeKit;

namespace DalsaLix.Tests;

/// <summary>L'envoi de fichiers à la boîte d'import : les lots d'au plus 15 Mo, et le courriel de chaque lot.</summary>
[Collection("Donnees")]
public class ImportMailTests
{
    [Fact]
    public void LotsDAuPlus15Mo_ChaqueLotSonCourrielNumerote()
    {
        // Each run gets its own temp folder, deleted recursively in finally, so the written PDFs
        // never outlive the test.
        var dossier = Directory.CreateTempSubdirectory("dalsalix-mail.").FullName;
        try
        {
            var vm = new ImportMailViewModel { Type = TypeImport.Releve };
            foreach (var (nom, mo) in new[] { ("gros.pdf", 18), ("a.pdf", 9), ("b.pdf", 8), ("c.pdf", 3) })
            {
                File.WriteAllText(Path.Combine(dossier, nom), "%PDF-1.4");
                // The declared size drives the batching, not the few bytes actually written: 18,
                // 9, 8 and 3 million bytes.
                vm.Fichiers.Add(new(Path.Combine(dossier, nom), mo * 1_000_000L));
            }
            // Un fichier de plus de 15 Mo part seul ; 9 + 8 dépasse le plafond, 8 + 3 non.
            var lots = vm.Lots();
            Assert.Equal([["gros.pdf"], ["a.pdf"], ["b.pdf", "c.pdf"]], lots.Select(l => l.Select(Path.GetFileName)));

            // This is the third batch of three, so the subject must end in (3/3) and carry exactly
            // b.pdf and c.pdf, read back through MimeKit.
            var m = MimeMessage.Load(MailPrepare.EcrireEml("import@exemple.es", vm.Objet(3, lots.Count), T.Imail_Corps, lots[2], dossier));
            // X-Unsent set to 1 marks the saved message as a draft still to be sent.
            Assert.Equal(("import@exemple.es", "1"), (m.To.Mailboxes.Single().Address, m.Headers["X-Unsent"]));
            Assert.Equal(string.Join(" ", TypesImport.MotCle(TypeImport.Releve), TypesImport.MotCleSociete(Donnees.SocieteId), T.Imail_Objet, "(3/3)"), m.Subject);
            Assert.Equal(["b.pdf", "c.pdf"], m.Attachments.Select(a => a.ContentDisposition.FileName));
        }
        finally { Directory.Delete(dossier, true); }
    }

    [AvaloniaFact]
    public void LaCorbeilleEtLeClicDroitRetirentLeFichierChoisi()
    {
        using var theme = new ThemeDuProgramme();
        var vm = new ImportMailViewModel();
        foreach (var nom in new[] { "a.pdf", "b.pdf", "c.pdf" }) vm.Fichiers.Add(new(nom, 1000));
        // Le shell bâtit une vue neuve à chaque retour sur l'onglet ; la précédente reste liée au modèle.
        var fenetre = new Window { Content = new ImportMailVue { DataContext = vm }, Width = 900, Height = 600 };
        fenetre.Show();
        Dispatcher.UIThread.RunJobs();
        // The assertions target this second, newest view; the first one stays bound to the same
        // model.
        var vue = new ImportMailVue { DataContext = vm };
        fenetre.Content = vue;
        Dispatcher.UIThread.RunJobs();
        var grille = vue.GetLogicalDescendants().OfType<DataGrid>().Single();
        // The trash button is found by its automation name, the same localized text the test
        // compares with.
        var corbeille = vue.GetLogicalDescendants().OfType<Button>().Single(b => AutomationProperties.GetName(b) == T.Imail_Retirer);

        grille.SelectedItem = vm.Fichiers[1];
        Dispatcher.UIThread.RunJobs();
        // The command runs with its bound parameter, as a click would, and removes b.pdf.
        corbeille.Command!.Execute(corbeille.CommandParameter);
        // Le clic droit rejoue le même bouton.
        grille.SelectedItem = vm.Fichiers[0];
        Dispatcher.UIThread.RunJobs();
        // Replaying the button after selecting a.pdf removes it too, leaving only c.pdf.
        MenuContextuel.Rejouer(corbeille, vue);
        fenetre.Close();

        Assert.Equal(["c.pdf"], vm.Fichiers.Select(f => f.Nom));
    }
}
