/*
 * Tests quotes, invoices, imports and mail sending through the program's own code against the
 * disposable server. Fixtures are built as the tests run: temp files through Fichier, text PDFs
 * through FacturePdf and FactureFournisseur, a Norma 43 statement written line by line, MIME mails
 * through Mail, and a one-message SMTP listener in RecevoirUnMessage. Most tests start from
 * Donnees.Charger(1) and act through a view model or an import entry point. They then check both
 * the returned result and what Stockage or a reload reads back. The files made on disk are deleted
 * in finally blocks.
 */
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.ViewModels;
using MimeKit;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace ServeurErp.Tests;

/// <summary>Les devis et factures et les imports par le code du programme,
/// enregistrés par le serveur de remplacement.</summary>
[Collection("Serveur")]
public class DocumentsImportsTests(ServeurJetable serveur)
{
    static string Fichier(string extension, byte[] contenu)
    {
        // A GUID in N format, 32 hex digits, gives each temp file its own path. The caller is the
        // one that deletes it.
        var chemin = Path.Combine(Path.GetTempPath(), $"dalsalix-import-{Guid.NewGuid():N}{extension}");
        File.WriteAllBytes(chemin, contenu);
        return chemin;
    }

    /// Une facture fournisseur en PDF texte (la police standard n'a pas les accents).
    static string FacturePdf(params (double X, double Y, string Texte)[] textes)
    {
        // Builds one A4 page of 595 × 842 points in Helvetica at size 10. Each text goes at its x,
        // y from PDF's bottom-left origin, so a higher y sits nearer the top.
        var doc = new PdfDocumentBuilder();
        var police = doc.AddStandard14Font(Standard14Font.Helvetica);
        var page = doc.AddPage(595, 842);
        foreach (var (x, y, texte) in textes) page.AddText(texte, 10, new PdfPoint(x, y), police);
        return Fichier(".pdf", doc.Build());
    }

    [Fact]
    public void DevisSaisiPuisFactureValideeAuNumeroDuMasque()
    {
        Donnees.Charger(1);
        var client = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Durand Bati" };
        Assert.True(Donnees.Enregistrer(client));
        var vm = new DocumentViewModel(Donnees.NouveauDocument(TypeDocument.Devis, Sens.Client, client.Id));
        // Two lines: 12 × 45 at 21 %, and 1 × 100 at 10 %.
        foreach (var (quantite, prix, tva) in new[] { (12m, 45m, 21m), (1m, 100m, 10m) })
        {
            // Each ouvrage added becomes the selected line, which the tuple assignment then fills
            // in.
            vm.AjouterOuvrageCommand.Execute(null);
            (vm.LigneSelectionnee!.Designation, vm.LigneSelectionnee.Quantite, vm.LigneSelectionnee.PrixUnitaire, vm.LigneSelectionnee.TauxTva)
                = ("Carrelage", quantite, prix, tva);
        }
        // Les totaux suivent la saisie ; la TVA se résume par taux.
        Assert.Equal((640m, 763.4m), (vm.TotalHT, vm.TotalTTC));
        // HT is 540 + 100 = 640. VAT is 540 × 21 % = 113.4 plus 100 × 10 % = 10, so TTC is 640 +
        // 123.4 = 763.4, with one VAT entry per rate.
        Assert.Equal([(10m, 10m), (21m, 113.4m)], vm.TvaParTaux.Select(t => (t.Taux, t.Tva)).OrderBy(t => t.Taux));
        // A photo on the line and printed-photo index 7 must both carry over into the invoice.
        vm.LigneSelectionnee!.Photos.Add([1, 2, 3]);
        vm.Document.PhotosImprimees.Add(7);
        Assert.True(Donnees.Enregistrer(vm.Document));

        // La facture du devis en reprend les lignes (copiées), leurs photos et les photos imprimées.
        var facture = Donnees.FactureDuDevis(vm.Document);
        Assert.Equal(vm.Document.Lignes.Select(l => (l.Designation, l.Quantite, l.PrixUnitaire, l.Photos.Count)),
            facture.Lignes.Select(l => (l.Designation, l.Quantite, l.PrixUnitaire, l.Photos.Count)));
        // The invoice must hold copies: none of its line objects may be one of the quote's own.
        Assert.DoesNotContain(facture.Lignes, vm.Document.Lignes.Contains);
        Assert.Equal([7], facture.PhotosImprimees);
        Assert.True(facture.Provisoire);
        // Validation must clear Provisoire and give the number F, the current year, a dash and the
        // counter padded to four digits. It then raises the counter by one, so a counter of 12
        // gives F-year-0012 and becomes 13.
        var n = Donnees.Societe.CompteurFacture;
        Assert.True(Donnees.ValiderFacture(facture));
        Assert.Equal((false, $"F{DateTime.Today.Year}-{n:D4}", n + 1), (facture.Provisoire, facture.Numero, Donnees.Societe.CompteurFacture));
    }

    [Fact]
    public async Task UneFactureClientNeuveFermeeAussitotDemandeEtAbandonnerLaRetire()
    {
        Donnees.Charger(1);
        var facture = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Client);
        var shell = new ShellViewModel();
        // Ctrl+W sur l'onglet de la facture neuve, provisoire : la question vient, Abandonner la retire.
        var fermeture = shell.Fermer(shell.Ouvrir(new DocumentViewModel(facture)));
        Assert.NotNull(shell.Boite);
        // Answering Abandonner completes the close with true and takes the unsaved invoice out of
        // Donnees.Documents.
        shell.Repondre(ChoixModifications.Abandonner);
        Assert.True(await fermeture);
        Assert.DoesNotContain(facture, Donnees.Documents);
    }

    [Fact]
    public async Task LeVoletDesDevisSuitLeDevisEnregistreDansSonOnglet()
    {
        Donnees.Charger(1);
        var client = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Durand" };
        var devis = Donnees.NouveauDocument(TypeDocument.Devis, Sens.Client, client.Id);
        devis.Objet = "Cuisine";
        Assert.True(Donnees.Enregistrer(client, devis));
        var liste = new DevisClientsViewModel { DevisFiltre = devis };
        var onglet = new DocumentViewModel(devis);
        // Photographier records the saved state, so the change to Objet made afterwards is what
        // the tab has to save.
        onglet.Photographier();
        devis.Objet = "Cuisine moderne";
        Assert.True(await onglet.EnregistrerSansQuestion());
        // L'onglet de la liste, caché pendant l'enregistrement, ne tient plus le devis pour modifié.
        liste.VerifierModifie();
        // Once it compares against the saved quote, the list pane must not flag it as modified.
        Assert.False(liste.Modifie);
    }

    [Fact]
    public async Task DevisClientImporteDuPdfDuProgramme()
    {
        Donnees.Charger(1);
        var client = Donnees.NouveauTiers(false);
        (client.Societe, client.Nom, client.NumeroFiscal) = ("Moreau Jardins", "Paul Moreau", "B87654321");
        Assert.True(Donnees.Enregistrer(client));
        // A quote of another program's numbering, not in the base.
        var devis = new Document { Type = TypeDocument.Devis, Sens = Sens.Client, TiersId = client.Id, Numero = "D2026-0702",
            Date = DateTime.Today, Objet = "Peinture salon",
            Lignes = [new Ligne { Designation = "Peinture murs salon", Quantite = 2, PrixUnitaire = 450m, TauxTva = 21 }] };
        // The quote is rendered to PDF by the program's own generator and then read back by the
        // importer.
        var chemin = Fichier(".pdf", DocumentPdf.Generer(ContenuPdf.De(devis, 0m)).Pdf);
        try
        {
            // One file goes in and one result comes out. An empty Probleme means the file went in.
            var r = Assert.Single((await ImportPdf.Importer([chemin], TypeDocument.Devis, Sens.Client))!);
            Assert.Equal("", r.Probleme);
            var d = Assert.IsType<Document>(r.Fiche);
            // 2 × 450 = 900 excluding tax and 900 × 1.21 = 1089. The other program's number must
            // be kept, and the client must be the one saved above.
            Assert.Equal((devis.Numero, client.Id, 900m, 1089m), (d.Numero, d.TiersId, d.TotalHT, d.TotalTTC));
            // The amounts' currency signs stay out of the designation.
            Assert.Equal(("Peinture murs salon", 2m, 450m), (d.Lignes[0].Designation, d.Lignes[0].Quantite, d.Lignes[0].PrixUnitaire));
            // The number is also checked on the row reread from the server.
            Assert.Equal(d.Numero, ((Document)Stockage.Relire("document", d.Id)!).Numero);
        }
        finally { File.Delete(chemin); }
    }

    [Fact]
    public void DevisAccepteSurUnChantierPoseLeSalarieAuPlanning_UneSeuleFois()
    {
        Donnees.Charger(1);
        var client = new Tiers { Id = Stockage.NouvelId("tiers"), Nom = "Villa Sol" };
        var chantier = Donnees.NouveauChantier();
        chantier.Nom = "Villa Sol";
        var salarie = Donnees.NouveauSalarie();
        salarie.Nom = "Pedro Lopez";
        Assert.True(Donnees.Enregistrer(client, chantier, salarie));
        // The quote is tied to the site before any labour is added to it.
        var vm = new DocumentViewModel(Donnees.NouveauDocument(TypeDocument.Devis, Sens.Client, client.Id)) { Chantier = chantier };
        vm.AjouterOuvrageCommand.Execute(null);
        vm.LigneSelectionnee!.Designation = "Carrelage";
        // Sixteen hours for the employee, at a selling rate of 20.
        vm.LigneSelectionnee.MainOeuvre.Add(new LigneMainOeuvre { SalarieId = salarie.Id, Heures = 16, TauxVente = 20 });

        // What « Accepter le devis » does, without its save's questions (no dialog here).
        // The site goes with it: the hours then land on it without asking the screens.
        vm.Document.Statut = "Accepté";
        // Saving the accepted quote together with the site must put the employee on the site's
        // planning, each bar labelled Devis plus the quote's number.
        Assert.True(Donnees.Enregistrer(vm.Document, chantier));
        var barres = Donnees.Plannings.Where(p => p.ChantierId == chantier.Id).ToList();
        Assert.All(barres, b => Assert.Equal((salarie.Id, "Devis " + vm.Document.Numero), (b.SalarieId, b.Notes)));
        // Summed over all bars, working days × hours per day must come to the 16 quoted hours,
        // which also become the site's planned hours.
        Assert.Equal(16m, barres.Sum(b => JoursOuvres(b) * b.HeuresParJour));
        Assert.Equal(16m, chantier.HeuresPrevues);
        // Saving the accepted quote a second time must leave the number of bars unchanged.
        Assert.True(Donnees.Enregistrer(vm.Document));
        Assert.Equal(barres.Count, Donnees.Plannings.Count(p => p.ChantierId == chantier.Id));
    }

    /// <summary>
    /// Counts the days from Du to Au, both included, that fall Monday to Friday. A bar from a
    /// Friday to the next Monday counts 2.
    /// </summary>
    static int JoursOuvres(Planning p) => Enumerable.Range(0, (p.Au - p.Du).Days + 1)
        .Count(i => p.Du.AddDays(i).DayOfWeek is not (DayOfWeek.Saturday or DayOfWeek.Sunday));

    /// Une facture fournisseur lisible : son émetteur, son numéro et son CIF.
    static string FactureFournisseur(string numero, string cif) => FacturePdf(
            (50, 800, "Construcciones Ruiz S.L."), (350, 800, "FACTURA"),
            (50, 786, "CIF: " + cif), (350, 786, "Factura No: " + numero),
            (50, 772, "C/ Mayor 12"), (350, 772, "Fecha: 15/03/2026"),
            (50, 758, "28001 Madrid"),
            (50, 600, "Descripcion"), (300, 600, "Cant."), (360, 600, "Precio"), (450, 600, "Importe"),
            (50, 585, "Cemento gris"), (300, 585, "10"), (360, 585, "12,50"), (450, 585, "125,00"),
            (300, 520, "Base imponible"), (450, 520, "125,00"),
            (300, 505, "IVA 21%"), (450, 505, "26,25"),
            (300, 490, "Total factura"), (450, 490, "151,25"));

    [Fact]
    public async Task FactureFournisseurImporteeAvecSonTiers_UneSecondeFoisRefusee()
    {
        Donnees.Charger(1);
        // Each FactureFournisseur PDF shows 10 × 12,50 = 125,00, VAT at 21 % of 26,25, and a total
        // of 151,25, the figure the imports below expect.
        var chemin = FactureFournisseur("F-2026-031", "B11223344");
        // Paths named date_reference_supplier with a status suffix. The files are moved there
        // later, and the finally block deletes them all because File.Delete ignores a missing
        // file.
        string[] nommes = [Path.Combine(Path.GetTempPath(), "20260315_F2026032_Construcciones Ruiz_payee_perso.pdf"),
                           Path.Combine(Path.GetTempPath(), "20260316_A2026033_Construcciones Ruiz_avoir.pdf")];
        try
        {
            // The first import must create the invoice and a supplier with the CIF read from the
            // PDF, and keep the PDF as an attachment.
            var r = Assert.Single((await ImportPdf.Importer([chemin], TypeDocument.Facture, Sens.Fournisseur))!);
            Assert.Equal("", r.Probleme);
            var d = Assert.IsType<Document>(r.Fiche);
            Assert.Equal(("F-2026-031", 151.25m), (d.Numero, d.TotalTTC));
            Assert.Equal("B11223344", Donnees.Tiers(d.TiersId)!.NumeroFiscal);
            Assert.Equal(d.Numero, ((Document)Stockage.Relire("document", d.Id)!).Numero);
            Assert.NotEmpty(d.PiecesJointes);

            // Relu : le même numéro du même tiers n'entre pas deux fois, et aucun tiers ne s'ajoute.
            var (tiers, documents) = (Donnees.TousLesTiers.Count, Donnees.Documents.Count);
            // Importing the same file again must return the existing document with a problem
            // naming its number, and add no supplier and no document.
            var encore = Assert.Single((await ImportPdf.Importer([chemin], TypeDocument.Facture, Sens.Fournisseur))!);
            Assert.Same(d, encore.Fiche);
            Assert.Contains("F-2026-031", encore.Probleme);
            Assert.Equal((tiers, documents), (Donnees.TousLesTiers.Count, Donnees.Documents.Count));

            // Nommés au format du dossier (date_référence_fournisseur) : le nom du fichier ne remplace pas
            // le tiers lu qu'il nomme, « payee_perso » solde la facture et « avoir » la passe en négatif.
            File.Move(FactureFournisseur("F-2026-032", "B55667788"), nommes[0]);
            File.Move(FactureFournisseur("F-2026-033", "B11223344"), nommes[1]);
            var (perso, avoir) = ((Document)(await ImportPdf.Importer([nommes[0]], TypeDocument.Facture, Sens.Fournisseur))![0].Fiche!,
                                  (Document)(await ImportPdf.Importer([nommes[1]], TypeDocument.Facture, Sens.Fournisseur))![0].Fiche!);
            // The new CIF gives a new supplier named from the issuer printed in the PDF, not from
            // the file name, and payee_perso leaves nothing to pay. The avoir goes to the first
            // supplier with its total negated to −151.25.
            Assert.Equal(("Construcciones Ruiz S.L.", "B55667788", 0m), (Donnees.Tiers(perso.TiersId)!.ToString(), Donnees.Tiers(perso.TiersId)!.NumeroFiscal, perso.Reste));
            Assert.Equal((d.TiersId, -151.25m), (avoir.TiersId, avoir.TotalTTC));
        }
        finally { foreach (var f in nommes.Append(chemin)) File.Delete(f); }
    }

    [Fact]
    public void ReleveNorma43Importe_LeMemeFichierNAjouteRien()
    {
        Donnees.Charger(1);
        // Writes an amount in cents over 14 digits, so 60.5 becomes 00000000006050.
        static string Montant(decimal m) => ((long)(m * 100)).ToString("D14");
        // An account header, then two movement records each followed by a concept line, a totals
        // record and an end record.
        var lignes = new[]
        {
            "11" + "2100" + "0001" + "0123456789" + "261201" + "261231",
            "22" + "    " + "0001" + "261205" + "261205" + "99001" + "1" + Montant(60.5m) + "0000000000" + "REF1".PadRight(12) + "".PadRight(16),
            "2301" + "RECIBO ENDESA".PadRight(38) + "".PadRight(38),
            "22" + "    " + "0001" + "261210" + "261210" + "99002" + "2" + Montant(1000m) + "0000000000" + "REF2".PadRight(12) + "".PadRight(16),
            "2301" + "TRANSFERENCIA DURAND".PadRight(38) + "".PadRight(38),
            "33" + "2100" + "0001" + "0123456789" + "00001" + Montant(60.5m) + "00001" + Montant(1000m) + "2" + Montant(1939.5m),
            "88",
        };
        // The statement is written as Latin-1 bytes with CRLF line ends.
        var chemin = Fichier(".n43", System.Text.Encoding.Latin1.GetBytes(string.Join("\r\n", lignes)));
        // TexteAutorise is a static switch. It is set for this test and put back to false in
        // finally.
        ImportReleves.TexteAutorise = true;
        try
        {
            Assert.True(ImportReleves.EstReleve(chemin));
            var avant = Donnees.Mouvements.Count;
            var r = Assert.Single(ImportReleves.Importer([chemin]));
            Assert.Equal("", r.Probleme);
            // The first movement is expected as a debit of −60.5 and the second as a credit of
            // 1000.
            Assert.Equal([-60.5m, 1000m], Donnees.Mouvements.Skip(avant).Select(m => m.Montant).Order());
            // Importing the same file a second time still returns one result but must add no
            // movement.
            Assert.Single(ImportReleves.Importer([chemin]));
            Assert.Equal(avant + 2, Donnees.Mouvements.Count);
        }
        finally { ImportReleves.TexteAutorise = false; File.Delete(chemin); }
    }

    [Fact]
    public async Task ToutImporter_LesDossiersCochesDonnentReleveDepenseEtBulletin()
    {
        Donnees.Charger(1);
        var s = Donnees.NouveauSalarie();
        (s.Nom, s.NumeroFiscal) = ("Martin Luis", "87654321X");
        Assert.True(Donnees.EnregistrerOuAnnuler(s));
        // Each subfolder of this temp root acts as an import folder, and Poser moves a generated
        // file into it.
        var racine = Directory.CreateTempSubdirectory("dalsalix-tout.").FullName;
        void Poser(string source, string dossier)
        {
            Directory.CreateDirectory(Path.Combine(racine, dossier));
            File.Move(source, Path.Combine(racine, dossier, Path.GetFileName(source)));
        }
        // A bank statement PDF: from a balance of 10.000,00, a transfer of 250 leaves 9.750,00 and
        // a direct debit of 100 leaves 9.650,00.
        Poser(FacturePdf((50, 800, "ES12 2100 0418 4502 0005 1332 01.12.2026 - 12.12.2026 9.650,00"), (50, 784, "SALDO ANTERIOR 10.000,00"),
            (50, 768, "03.12.2026 Transferencia emitida 250,00 9.750,00"), (50, 752, "05.12.2026 Recibo 100,00 9.650,00")), "Banco");
        Poser(FactureFournisseur("F-2026-201", "B11223344"), "Gastos");
        // Un bulletin ancien : ses charges, échues, ne se posent pas (le test des bulletins compte celles du mois).
        Poser(SalariesChantiersTests.Nomina("MARTIN LUIS", "87654321X", "enero 2024"), "Gastos/Nominas");
        Poser(FactureFournisseur("F-2026-202", "B11223344"), "Ecartes");
        try
        {
            // Chaque dossier qui a des fichiers est proposé, coché ; on en décoche un.
            var vm = new ToutImporterViewModel(racine);
            // The expected listing is Banco, Ecartes, Gastos and Gastos/Nominas, each with its
            // file count. Index 1 is Ecartes, so unchecking it keeps its invoice out.
            Assert.Equal(["Banco (1)", "Ecartes (1)", "Gastos (1)", "Gastos/Nominas (1)"], vm.Dossiers.Select(d => d.Libelle));
            vm.Dossiers[1].Inclus = false;
            // Only the folders still checked, vm.Choisis, are imported.
            var bilan = await ImportComplet.Executer(vm.Choisis);

            // The statement's two movements must land as debits on the account number given here.
            Assert.Equal([-250m, -100m], Donnees.Mouvements.Where(m => m.Compte == "2100 0418 0200051332").Select(m => m.Montant));
            Assert.Contains(Donnees.Documents, d => d.Numero == "F-2026-201");
            Assert.DoesNotContain(Donnees.Documents, d => d.Numero == "F-2026-202");
            Assert.Equal(1633m, Assert.Single(Donnees.Bulletins, b => b.SalarieId == s.Id).NetAPayer);
            // The summary must hold each title in the program's own wording, built by Langues.F
            // with a count: one statement, two expenses and one payslip.
            foreach (var titre in new[] { Langues.F(DalsaLix.T.Tout_TitreReleves, 1), Langues.F(DalsaLix.T.Tout_TitreDepenses, 2), Langues.F(DalsaLix.T.Tout_TitreBulletins, 1) })
                Assert.Contains(titre, bilan);
        }
        finally { Directory.Delete(racine, true); }
    }

    /// Un mail reçu par OVH, d'un expéditeur, avec le résultat DMARC et une facture en PDF.
    static MimeMessage Mail(string de, string dmarc, string pdf)
    {
        // A text body with the PDF attached as facture.pdf. A new Message-ID keeps each mail
        // distinct.
        var corps = new BodyBuilder { TextBody = "Factures" };
        corps.Attachments.Add("facture.pdf", File.ReadAllBytes(pdf));
        var m = new MimeMessage { Subject = "Gastos marzo", Body = corps.ToMessageBody(), MessageId = $"{Guid.NewGuid():N}@essai" };
        m.From.Add(MailboxAddress.Parse(de));
        // The Authentication-Results header carries the DMARC result under test.
        m.Headers.Add("Authentication-Results", $"mx.mail.ovh.net; spf=pass; dmarc={dmarc} header.from=dalsa.es");
        return m;
    }

    [Fact]
    public async Task MailImporteSeulementDUnResponsableAuthentifie_LaReponseDitCeQuiEstEntre()
    {
        Donnees.Charger(1);
        // The manager's stored address starts with a capital C, while the mails come from the
        // lowercase form.
        Assert.True(Donnees.Enregistrer(new Responsable { Id = Stockage.NouvelId("responsable"), Nom = "Chef", Email = "Chef@dalsa.es", Langue = "fr" }));
        var pdf = FactureFournisseur("F-2026-077", "B55667788");
        try
        {
            // DMARC en échec, ou un inconnu : refusé, sans réponse.
            foreach (var refuse in new[] { Mail("chef@dalsa.es", "fail", pdf), Mail("inconnu@ailleurs.es", "pass", pdf) })
            {
                // Traiter is called for society 1, and each refusal must leave the status at
                // refuse with a null Reponse.
                var r0 = await ImportParEmail.Traiter(refuse, 1);
                Assert.Equal(("refuse", null), (r0.Import.Statut, r0.Reponse));
            }

            // Plusieurs sociétés pour un mail non authentifié : aucune n'est choisie.
            var rattachees = new List<int>();
            // TraiterPourExpediteur gets the sender lookup as a delegate, here returning two
            // societies, plus a callback whose calls are gathered in rattachees. With DMARC none
            // the mail is refused, yet the callback must have received 1.
            var ambigu = await ImportParEmail.TraiterPourExpediteur(Mail("chef@dalsa.es", "none", pdf), 1,
                _ => [new(1, "B1", "fr"), new(2, "B2", "fr")], rattachees.Add);
            Assert.Equal("refuse", ambigu.Import.Statut);
            Assert.Equal([1], rattachees);

            // With DMARC pass and a single society, the mail is imported and the reply goes to the
            // address the manager has on record.
            var r = await ImportParEmail.TraiterPourExpediteur(Mail("chef@dalsa.es", "pass", pdf), 1, _ => [new(1, "B1", "fr")], rattachees.Add);
            // L'adresse se compare sans la casse ; la réponse part à celle du responsable.
            Assert.Equal(("importe", "Chef@dalsa.es"), (r.Import.Statut, r.Destinataire));
            Assert.Contains(Donnees.Documents, d => d.Numero == "F-2026-077");
            Assert.StartsWith("Votre envoi « Gastos marzo » a été traité :", r.Reponse);
            Assert.Contains("facture.pdf", r.Reponse);
            // The import must also appear among society 1's unseen imports, found by its
            // Message-ID.
            Assert.Contains(Stockage.ImportsNonVus(1), i => i.MessageId == r.Import.MessageId);
        }
        finally { File.Delete(pdf); }
    }

    [Fact]
    public void FacturesFournisseurPasseesEnImpotEnFraisEtEnFactureClient()
    {
        Donnees.Charger(1);
        var frais = Donnees.NouveauChantier(TypeChantier.FraisGeneraux);
        frais.Nom = "Frais généraux";
        Assert.True(Donnees.Enregistrer(frais));
        // Each invoice gets its own new supplier and one line of 100 with no rate set.
        Document Facture(string fournisseur)
        {
            var t = Donnees.NouveauTiers(true);
            t.Nom = fournisseur;
            var d = Donnees.NouveauDocument(TypeDocument.Facture, Sens.Fournisseur, t.Id);
            d.Lignes.Add(new Ligne { Designation = "Montant", PrixUnitaire = 100m });
            Assert.True(Donnees.EnregistrerOuAnnuler(t, d));
            return d;
        }
        var (ibi, commission, travaux) = (Facture("Ayuntamiento de Alicante"), Facture("Banco Sabadell"), Facture("Reformas Lopez"));

        // The first call gives no organism and the second gives Banque. After the reload, the
        // first is expected as Ayuntamiento.
        var impot = Donnees.TransformerEnImpot(ibi)!;
        var bancaire = Donnees.TransformerEnImpot(commission, "Banque")!;
        var client = Donnees.NouveauTiers();
        client.Nom = "Garcia Hogar";
        Assert.True(Donnees.TransformerEnFactureClient(travaux, client));

        // Relu du serveur : deux impôts à payer, les factures et les fournisseurs vidés partis,
        // la troisième facture est au client créé avec elle, émise, sur les frais généraux.
        Donnees.Charger(1);
        // Both taxes are expected at −121, that is the 100 line plus 21 % VAT, negated. Ordering
        // by id puts the first one created first.
        Assert.Equal([("Ayuntamiento", -121m), ("Banque", -121m)],
            Donnees.Impots.Where(i => i.Id == impot.Id || i.Id == bancaire.Id).OrderBy(i => i.Id).Select(i => (i.Organisme, i.Montant)));
        Assert.DoesNotContain(Donnees.Documents, d => d.Id == ibi.Id || d.Id == commission.Id);
        // && binds tighter than ||. The first supplier must be gone entirely, and the contact
        // behind the third invoice must no longer be a supplier.
        Assert.DoesNotContain(Donnees.TousLesTiers, t => t.Id == ibi.TiersId || t.Id == travaux.TiersId && t.Fournisseur);
        var relue = Donnees.Documents.Single(d => d.Id == travaux.Id);
        Assert.Equal((Sens.Client, "Garcia Hogar", "Émise", frais.Id), (relue.Sens, Donnees.Tiers(relue.TiersId)?.Nom, relue.Statut, relue.ChantierId));
    }

    [Fact]
    public void LePdfJointDUnDevisRenommeEstRelu()
    {
        Donnees.Charger(1);
        var devis = Donnees.NouveauDocument(TypeDocument.Devis, Sens.Client);
        Assert.True(Donnees.Enregistrer(devis));
        // Attaches a small PDF byte string taken from a UTF-8 literal. The designation is then
        // changed on the piece and the data reloaded with no save in between, and the assertion
        // expects the new designation back.
        var piece = Donnees.JoindrePdfGenere(devis, [.. "%PDF-1.4 essai"u8]);
        piece.Designation = "Devis signé";
        Donnees.Charger(1);
        Assert.Equal("Devis signé", Donnees.Documents.Single(d => d.Id == devis.Id).PiecesJointes.Single().Designation);
    }

    /// Un serveur SMTP d'un seul message, qui offre (ou non) l'authentification et accepte toute
    /// authentification ; rend le message reçu.
    static async Task<MimeMessage> RecevoirUnMessage(System.Net.Sockets.TcpListener ecoute, bool auth)
    {
        // Accepts one connection and speaks minimal SMTP over it: a 220 greeting, then one reply
        // for each command.
        using var client = await ecoute.AcceptTcpClientAsync();
        using var flux = client.GetStream();
        using var lecteur = new StreamReader(flux);
        using var ecrivain = new StreamWriter(flux) { NewLine = "\r\n", AutoFlush = true };
        await ecrivain.WriteLineAsync("220 puits");
        while (await lecteur.ReadLineAsync() is { } ligne)
        {
            var commande = ligne.Split(' ')[0].ToUpperInvariant();
            // With auth, EHLO answers on two lines, the first marked 250- as a continuation, and
            // offers AUTH PLAIN. Any AUTH gets 235.
            if (commande == "EHLO") await ecrivain.WriteLineAsync(auth ? "250-puits\r\n250 AUTH PLAIN" : "250 puits");
            else if (commande == "AUTH") await ecrivain.WriteLineAsync("235 ok");
            else if (commande == "DATA")
            {
                await ecrivain.WriteLineAsync("354 suite");
                var texte = new System.Text.StringBuilder();
                while (await lecteur.ReadLineAsync() is { } l && l != ".") texte.Append(l.StartsWith("..") ? l[1..] : l).Append("\r\n");
                await ecrivain.WriteLineAsync("250 ok");
                return MimeMessage.Load(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(texte.ToString())));
            }
            else await ecrivain.WriteLineAsync("250 ok");
        }
        // Reached when the client closes the connection before sending DATA.
        throw new InvalidOperationException("pas de message");
    }

    /// Un identifiant rempli ne fait s'authentifier que là où le serveur SMTP le propose (le puits de README).
    [Theory, InlineData(true), InlineData(false)]
    public async Task DevisEnvoyeParCourrielAuClientAvecSonPdf_SansDestinataireRienNePart(bool auth)
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        var ecoute = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        ecoute.Start();
        var port = ((System.Net.IPEndPoint)ecoute.LocalEndpoint).Port;
        await using (var c = new Npgsql.NpgsqlConnection(serveur.Chaine + "telvavel"))
        {
            await c.OpenAsync();
            // Points society 1's SMTP at the local listener with a login and adds a password
            // secret. ON CONFLICT DO NOTHING lets the insert pass when a conflicting row already
            // exists, as on the theory's second case.
            await new Npgsql.NpgsqlCommand($"""
                UPDATE societe SET smtp_serveur = '127.0.0.1', smtp_port = {port}, smtp_identifiant = 'puits', smtp_expediteur = 'bureau@essai.es' WHERE id = 1;
                INSERT INTO parametres_secrets (societe_id, cle, valeur) VALUES (1, 'smtp_mot_de_passe', 'x') ON CONFLICT DO NOTHING;
                """, c).ExecuteNonQueryAsync();
        }
        Donnees.Charger(1);
        var devis = Donnees.NouveauDocument(TypeDocument.Devis, Sens.Client);
        Assert.True(Donnees.Enregistrer(devis));
        var piece = Donnees.JoindrePdfGenere(devis, [.. "%PDF-1.4 essai"u8]);
        var moi = new Responsable { Nom = "Alice Martin", Email = "alice@essai.es" };
        // The view model prepares the sender, recipients, subject, body and attachment name for
        // sending the quote's PDF.
        var envoi = new EnvoiPdfViewModel(devis, piece.Nom, moi, "durand@client.es", "fr");

        // Le champ « À » vidé : aucun destinataire, EnvoiPdf.ParEmail s'arrête là.
        Assert.Empty(new EnvoiPdfViewModel(devis, piece.Nom, moi, " ; ", "fr").Destinataires ?? []);
        // The listener task starts before the send, so it is already waiting when the client
        // connects. The send runs on a pool thread, and the wait for the message is capped at 30
        // seconds.
        var recu = RecevoirUnMessage(ecoute, auth);
        await Task.Run(() => CourrielServeur.Envoyer(1, envoi.Expediteur, envoi.Destinataires!, envoi.Objet, envoi.Corps,
            [new PieceJointe(envoi.NomPiece, File.ReadAllBytes(Donnees.FichierPieceJointe(piece.Nom)))]));
        using var m = await recu.WaitAsync(TimeSpan.FromSeconds(30));
        ecoute.Stop();
        // The From must be the responsible's address. The subject must be Devis, the number, an em
        // dash and the society name.
        Assert.Equal(("alice@essai.es", "durand@client.es", $"Devis {devis.Numero} — {Donnees.Societe.Nom}"),
            (m.From.Mailboxes.Single().Address, m.To.Mailboxes.Single().Address, m.Subject));
        var pdf = Assert.Single(m.Attachments.OfType<MimePart>());
        // The one MIME part must be named after the quote number and hold exactly the attached
        // bytes.
        Assert.Equal(($"{devis.Numero}.pdf", "%PDF-1.4 essai"), (pdf.FileName, new StreamReader(pdf.Content.Open()).ReadToEnd()));
    }
}
