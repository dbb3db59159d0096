using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using DalsaLix;
using DalsaLix.Models;
using DalsaLix.Services;
using DalsaLix.Tests;
using DalsaLix.ViewModels;
using DalsaLix.Views;
using Npgsql;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace ServeurErp.Tests;

/// <summary>Bulletins, budget de chantier et poste chantier, par les vues-modèles du programme et
/// jusqu'au serveur.</summary>
[Collection("Serveur")]
public class SalariesChantiersTests(ServeurJetable serveur)
{
    /// <summary>Un bulletin de salaire espagnol d'une page, tel que le gestor l'envoie.</summary>
    internal static string Nomina(string nom, string nif, string mois)
    {
        var doc = new PdfDocumentBuilder();
        var police = doc.AddStandard14Font(Standard14Font.Helvetica);
        var page = doc.AddPage(595, 842);
        foreach (var (x, y, texte) in new (double, double, string)[]
        {
            (50, 800, "RECIBO INDIVIDUAL JUSTIFICATIVO DEL PAGO DE SALARIOS"), (50, 780, $"TRABAJADOR: {nom}"), (350, 780, $"NIF: {nif}"),
            (50, 765, $"PERIODO: {mois}"), (50, 740, "I. DEVENGOS"), (50, 720, "A. TOTAL DEVENGADO"), (400, 720, "2.000,00"),
            (50, 700, "II. DEDUCCIONES"), (50, 685, "Contingencias comunes"), (400, 685, "94,00"), (50, 670, "Retencion IRPF"), (400, 670, "240,00"),
            (50, 655, "B. TOTAL A DEDUCIR"), (400, 655, "367,00"), (50, 635, "LIQUIDO TOTAL A PERCIBIR"), (400, 635, "1.633,00"),
            (50, 610, "APORTACION DE LA EMPRESA"), (400, 610, "640,00"),
        })
            page.AddText(texte, 10, new PdfPoint(x, y), police);
        var chemin = Path.Combine(Path.GetTempPath(), $"nomina-{Guid.NewGuid():N}.pdf");
        File.WriteAllBytes(chemin, doc.Build());
        return chemin;
    }

    [Fact]
    public async Task BulletinAnalyseEnregistreAvecSonVirementEtSesCharges_UnInconnuNEstPasImporte()
    {
        Donnees.Charger(Stockage.Charger(1));
        var s = Donnees.NouveauSalarie();
        (s.Nom, s.NumeroFiscal) = ("Garcia Pedro", "12345678Z");
        Assert.True(Donnees.EnregistrerOuAnnuler(s));
        // Le mois en cours : une échéance déjà passée ne pose pas de charge.
        var mois = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        string[] noms = ["enero", "febrero", "marzo", "abril", "mayo", "junio", "julio", "agosto", "septiembre", "octubre", "noviembre", "diciembre"];
        var nomMois = $"{noms[mois.Month - 1]} {mois.Year}";
        var (garcia, lopez) = (Nomina("GARCIA PEDRO", "12345678Z", nomMois), Nomina("LOPEZ ANA", "X1234567L", nomMois));
        try
        {
            var vm = new BulletinViewModel(Donnees.NouveauBulletin(s.Id));
            await vm.AjouterPdfCommand.ExecuteAsync(garcia);
            var b = vm.Bulletin;
            Assert.Equal((mois, 2000m, 127m, 240m, 1633m, 640m),
                (b.Periode, b.Brut, b.CotisationsSalariales, b.RetenueIrpf, b.NetAPayer, b.CotisationsPatronales));
            Assert.True(Donnees.EnregistrerOuAnnuler(b));

            // Le bulletin neuf pose son virement du net et les charges du mois et du trimestre.
            var relu = Stockage.Charger(1);
            Assert.Equal(1633m, Assert.Single(relu.Reglements, r => r.BulletinId == b.Id).Montant);
            Assert.Equal([("SS", -767m), ("111", -240m)], (relu.Impots ?? []).Where(i => i.Calcule)
                .OrderByDescending(i => i.Modele, StringComparer.Ordinal).Select(i => (i.Modele, i.Montant)));

            // Retouché, puis passé au mois suivant, le bulletin enregistré remet à jour les charges de ses mois.
            decimal Charge(string modele, DateTime x) => -Stockage.Charger(1).Impots!.Single(i => i.Calcule && i.Modele == modele
                && i.Periode == (modele == "SS" ? FacturesSociales.PeriodeImpotSs(x) : FacturesSociales.PeriodeImpotIrpf(x))).Montant;
            b.RetenueIrpf = 300m;
            await vm.EnregistrerCommand.ExecuteAsync(null);
            Assert.Equal(300m, Charge("111", mois));
            b.Periode = mois.AddMonths(1);
            await vm.EnregistrerCommand.ExecuteAsync(null);
            Assert.Equal((0m, 767m), (Charge("SS", mois), Charge("SS", mois.AddMonths(1))));

            // L'import groupé nomme le salarié qu'il ne trouve pas, et n'en crée pas.
            var lus = await ImportBulletins.Importer([lopez]);
            Assert.Equal(Langues.F(Langues.Texte("Pdf_SalarieNonTrouve", Langues.Courante), "LOPEZ ANA"), Assert.Single(lus!).Probleme);
            Assert.DoesNotContain(Stockage.Charger(1).Salaries, x => x.Nom == "LOPEZ ANA");
        }
        finally { File.Delete(garcia); File.Delete(lopez); }
    }

    [Fact]
    public void BudgetInitialPuisCorrection_LInitialSeFigeEnsuite()
    {
        Donnees.Charger(Stockage.Charger(1));
        var ch = Donnees.NouveauChantier(TypeChantier.Interne);
        ch.Nom = "Atelier";
        Assert.True(Donnees.EnregistrerOuAnnuler(ch));
        var vm = new ChantierViewModel(ch);

        Assert.Null(vm.EnregistrerSaisie(new SaisieBudgetViewModel(ch.Id, initial: true, categorieId: null) { Montant = 3000, Raison = "signé" }));
        // Corriger une ligne du journal s'ouvre sur sa catégorie.
        var correction = new SaisieBudgetViewModel(ch.Id, initial: false, categorieId: null).Choisir();
        correction.Montant = 500;
        // Une correction sans raison est refusée.
        Assert.Equal(Langues.Texte("Inc_BudgetRaison", Langues.Courante), vm.EnregistrerSaisie(correction));
        correction.Raison = "avenant";
        Assert.Null(vm.EnregistrerSaisie(correction));
        Assert.Equal(Langues.Texte("Inc_BudgetInitialFige", Langues.Courante), vm.EnregistrerSaisie(new SaisieBudgetViewModel(ch.Id, initial: true, categorieId: null) { Montant = 10 }));

        Assert.Equal((3000m, 500m, 3500m), (vm.Postes[^1].Initial, vm.Postes[^1].Corrections, vm.CoutFinalPrevu));
        Assert.Equal(2, Stockage.Charger(1).Budgets!.Count(p => p.ChantierId == ch.Id));
    }

    [Fact]
    public void PosteChantierNeChargeQueSesChantiers_SansSalarieIlEstRefuse()
    {
        Donnees.Charger(Stockage.Charger(1));
        var s = Donnees.NouveauSalarie();
        s.Nom = "Ouvrier";
        var (sien, autre) = (Donnees.NouveauChantier(TypeChantier.Interne), Donnees.NouveauChantier(TypeChantier.Interne));
        (sien.Nom, autre.Nom) = ("Le sien", "Un autre");
        Assert.True(Donnees.EnregistrerOuAnnuler(s, sien, autre, Donnees.NouveauPlanning(s.Id, sien.Id, DateTime.Today, DateTime.Today)));
        using (var c = new NpgsqlConnection(serveur.Chaine + "telvavel"))
        {
            c.Open();
            var cmd = new NpgsqlCommand("""
                INSERT INTO compte (login, client_id, mot_de_passe, role, salarie_id)
                SELECT l, client_id, crypt(@m, gen_salt('bf')), 'chantier', s FROM compte, (VALUES ('ouvrier', @s), ('sans', NULL::int)) v(l, s)
                WHERE login = 'alice'
                """, c);
            cmd.Parameters.AddWithValue("m", ServeurJetable.MotDePasse);
            cmd.Parameters.AddWithValue("s", s.Id);
            cmd.ExecuteNonQuery();
        }
        try
        {
            Base.Connecter("ouvrier", ServeurJetable.MotDePasse);
            Assert.True(Base.EstChantier);
            Assert.Equal(["Le sien"], Stockage.Charger(1).Chantiers.Select(x => x.Nom));
            Base.Connecter("sans", ServeurJetable.MotDePasse);
            Assert.Throws<ChantierSansSalarieException>(() => Stockage.Charger(1));
        }
        finally { Base.Connecter("alice", ServeurJetable.MotDePasse); }
    }

    /// <summary>La file des photos hors connexion : déposée d'abord, gardée tant que le serveur ne répond
    /// pas, envoyée une seule fois quand il revient, même rejouée.</summary>
    [Fact]
    public async Task PhotoEnAttenteGardeeHorsConnexionPuisEnvoyeeUneFois()
    {
        Donnees.Charger(Stockage.Charger(1));
        var ch = Donnees.NouveauChantier(TypeChantier.Interne);
        ch.Nom = "Chantier photos";
        Assert.True(Donnees.EnregistrerOuAnnuler(ch));
        var racine = Directory.CreateTempSubdirectory("photos-attente.").FullName;
        var file = new PhotosEnAttente(racine, (p, o, m) => Stockage.AjouterPhoto(p.SocieteId, p.Fiche, p.FicheId, o, p.Format, m,
            p.Annotation, p.PriseLe, p.Identifiant));
        var photo = file.Deposer(1, "alice", Proprietaire.Chantier, ch.Id, [1, 2, 3], "jpg", [4], "mur", DateTime.Today);
        int Compte() => Stockage.CompterPhotos(1, [(Proprietaire.Chantier, ch.Id)]);
        var adresse = Api.Adresse;
        try
        {
            Api.Adresse = new Uri("http://127.0.0.1:1/");
            Assert.Equal((0, 1), (await file.Envoyer("alice"), file.Nombre));
        }
        finally { Api.Adresse = adresse; }
        // Un autre compte n'envoie pas les photos d'alice.
        Assert.Equal((0, 1, 0), (await file.Envoyer("bob"), file.Nombre, Compte()));
        Assert.Equal((1, 0, 1), (await file.Envoyer("alice"), file.Nombre, Compte()));
        // Un envoi rejoué (plantage avant l'effacement du dossier) ne double pas la photo.
        Stockage.AjouterPhoto(1, Proprietaire.Chantier, ch.Id, [1, 2, 3], "jpg", [4], "mur", DateTime.Today, photo.Identifiant);
        Assert.Equal(1, Compte());
        Directory.Delete(racine, true);
    }

    /// <summary>Couper au planning une barre dont la fiche est ouverte dans un autre onglet : la fiche prend la
    /// coupe pour état enregistré, et ne remet pas les anciennes dates en abandonnant.</summary>
    [AvaloniaFact]
    public void BarreCoupeeSaFicheOuverteSuitLaCoupe()
    {
        Donnees.Charger(Stockage.Charger(1));
        var s = Donnees.NouveauSalarie();
        s.Nom = "Coupe";
        var ch = Donnees.NouveauChantier(TypeChantier.Interne);
        ch.Nom = "Chantier coupé";
        var lundi = new DateTime(2026, 3, 2);
        var barre = Donnees.NouveauPlanning(s.Id, ch.Id, lundi, lundi.AddDays(11));
        Assert.True(Donnees.EnregistrerOuAnnuler(s, ch, barre));
        // Le thème et les ressources du programme, que le shell cherche à sa construction.
        using var theme = new ThemeDuProgramme();
        var shell = (ShellWindow)Fenetres.Ouvrir(barre)!;
        var fiche = shell.Shell.Actif!.Vm;
        // Le planning s'ouvre dans un autre onglet, devant la fiche, et la barre y est coupée.
        var planning = new PlanningFenetreViewModel(true);
        Fenetres.Afficher(planning);
        try
        {
            planning.Planning.Couper(barre, lundi.AddDays(2));
            fiche.VerifierModifie();
            Assert.False(fiche.Modifie);
            fiche.AbandonnerModifications();
            Assert.Equal(lundi.AddDays(2), barre.Au);
        }
        finally { shell.Shell.FermerLesFiches(_ => true); shell.Close(); }
    }
}
