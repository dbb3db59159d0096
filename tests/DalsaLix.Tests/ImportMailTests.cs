using DalsaLix.Services;
using DalsaLix.ViewModels;
using MimeKit;

namespace DalsaLix.Tests;

/// <summary>L'envoi de fichiers à la boîte d'import : les lots d'au plus 15 Mo, et le courriel de chaque lot.</summary>
[Collection("Donnees")]
public class ImportMailTests
{
    [Fact]
    public void LotsDAuPlus15Mo_ChaqueLotSonCourrielNumerote()
    {
        var dossier = Directory.CreateTempSubdirectory("dalsalix-mail.").FullName;
        try
        {
            var vm = new ImportMailViewModel { Type = TypeImport.Releve };
            foreach (var (nom, mo) in new[] { ("gros.pdf", 18), ("a.pdf", 9), ("b.pdf", 8), ("c.pdf", 3) })
            {
                File.WriteAllText(Path.Combine(dossier, nom), "%PDF-1.4");
                vm.Fichiers.Add(new(Path.Combine(dossier, nom), mo * 1_000_000L));
            }
            // Un fichier de plus de 15 Mo part seul ; 9 + 8 dépasse le plafond, 8 + 3 non.
            var lots = vm.Lots();
            Assert.Equal([["gros.pdf"], ["a.pdf"], ["b.pdf", "c.pdf"]], lots.Select(l => l.Select(Path.GetFileName)));

            var m = MimeMessage.Load(MailPrepare.EcrireEml("import@exemple.es", vm.Objet(3, lots.Count), T.Imail_Corps, lots[2], dossier));
            Assert.Equal(("import@exemple.es", "1"), (m.To.Mailboxes.Single().Address, m.Headers["X-Unsent"]));
            Assert.Equal(string.Join(" ", TypesImport.MotCle(TypeImport.Releve), TypesImport.MotCleSociete(Donnees.SocieteId), T.Imail_Objet, "(3/3)"), m.Subject);
            Assert.Equal(["b.pdf", "c.pdf"], m.Attachments.Select(a => a.ContentDisposition.FileName));
        }
        finally { Directory.Delete(dossier, true); }
    }
}
