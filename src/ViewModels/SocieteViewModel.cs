using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels;

/// <summary>L’entreprise : identité affichée sur factures, le compteur, l’échéancier par défaut et le mot de passe SMTP.</summary>
public partial class SocieteViewModel : ViewModelBase
{
    /// <summary>Les séries de numéros de factures connues.</summary>
    public List<NumerosGestor.LigneSerie> Series { get; } = NumerosGestor.Recap();

    /// <summary>La société en cours d’édition à l’écran.</summary>
    public Societe Societe => Donnees.Societe;

    /// <summary>Le pays, tel qu’il s’affiche : son nom dans la langue en cours. Le code reste dans le document.</summary>
    public string PaysAffiche
    {
        // The name is looked up from the stored code on every read, so a change of interface
        // language shows the new name while the record keeps the code.
        get => ListePays.Nom(Societe.Pays, Langues.Courante);
        set
        {
            // Only the code is stored; the name chosen in the list is converted back to it.
            Societe.Pays = ListePays.Code(value);
            OnPropertyChanged(nameof(PaysAffiche));
        }
    }

    /// <summary>Les pays proposés à la liste déroulante, dans la langue en cours.</summary>
    public static List<string> NomsPays => ListePays.Noms(Langues.Courante);

    /// <summary>L’échéancier par défaut, saisissable.</summary>
    public EcheancierEdition Echeancier => echeancier ??= new EcheancierEdition(Societe.EcheancierDefaut, false);
    /// <summary>
    /// The wrapper is created on first read and then kept, so every binding edits the same
    /// EcheancierEdition.
    /// </summary>
    private EcheancierEdition? echeancier;

    /// <summary>L’onglet choisi de la fiche société.</summary>
    [ObservableProperty] public partial int Onglet { get; set; } = 1;

    /// <summary>L’onglet des envois e-mail : 5 quand il est visible, sinon 1.</summary>
    public static int OngletEmails => Modules.EmailsVisibles ? 5 : 1;

    public override string Titre => Langues.F(T.Tit_Societe, Societe.Nom);

    protected override object Suivi => Societe;

    /// <summary>Le dernier numéro utilisé : la prochaine facture prendra le suivant.</summary>
    public decimal Compteur
    {
        get => Societe.CompteurFacture;
        set
        {
            // The counter never drops below 1. The cast truncates the decimal coming from the
            // numeric box, so 3.7 becomes 3, and 0 or a negative value becomes 1.
            Societe.CompteurFacture = System.Math.Max(1, (int)value);
            // Apercu is computed from the counter and is not a stored property, so it has to be
            // raised by hand here.
            OnPropertyChanged(nameof(Apercu));
            Donnees.Signaler();
        }
    }

    /// <summary>Le gabarit des numéros de facture, toujours modifiable sous l’aperçu.</summary>
    public string MasqueFacture
    {
        get => Societe.MasqueFacture;
        set
        {
            // The mask is stored trimmed, so spaces typed around it never reach the invoice
            // numbers, and the validity check in Apercu sees the trimmed text.
            Societe.MasqueFacture = value.Trim();
            OnPropertyChanged(nameof(MasqueFacture));
            OnPropertyChanged(nameof(Apercu));
            Donnees.Signaler();
        }
    }

    /// <summary>Ce que le prochain numéro donnera, ou la règle si le masque n’est pas valable.</summary>
    public string Apercu => Societe.MasqueValable(Societe.MasqueFacture)
        ? Langues.F(T.Soc_Apercu, Donnees.NumeroProvisoire())
        : T.Inc_Masque;

    /// <summary>L’état du mot de passe SMTP, et le nouveau à enregistrer.</summary>
    [ObservableProperty] public partial string MotDePasseAffiche { get; set; } = "";
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(EnregistrerMotDePasseCommand))] public partial string NouveauMotDePasse { get; set; } = "";

    /// <summary>
    /// The secret indicators are read once here and again after each successful save.
    /// </summary>
    public SocieteViewModel() => LireMotDePasse();

    /// <summary>Relit les indicateurs d’état. Jamais le secret lui-même.</summary>
    private void LireMotDePasse()
    {
        MotDePasseAffiche = Masque(Stockage.CleSmtp);
        CleDeepLAffiche = Masque(Traduction.CleDeepL);
    }

    /// <summary>Ce que l’écran montre d’un secret : son emplacement seulement, jamais sa valeur.</summary>
    private string Masque(string cle)
    {
        // Only the existence of the secret is queried. A database error or timeout shows an
        // unreadable state instead of escaping from the constructor through LireMotDePasse.
        try { return !Stockage.SecretDefini(Societe.Id, cle) ? T.Soc_MdpAucun : "••••••"; }
        catch (Exception ex) when (ex is Npgsql.NpgsqlException or TimeoutException) { return T.Soc_MdpIllisible; }
    }

    /// <summary>Les conditions sont trois textes, pour les trois langues du client.</summary>
    public string ConditionsFr { get => Societe.ConditionsFr; set { Societe.ConditionsFr = value; ConditionsChangees(); } }
    /// <summary>Espagnol.</summary>
    public string ConditionsEs { get => Societe.ConditionsEs; set { Societe.ConditionsEs = value; ConditionsChangees(); } }
    /// <summary>Anglais.</summary>
    public string ConditionsEn { get => Societe.ConditionsEn; set { Societe.ConditionsEn = value; ConditionsChangees(); } }

    private void ConditionsChangees()
    {
        // All three fields are raised together, since a translation can fill several of them at
        // once.
        foreach (var p in new[] { nameof(ConditionsFr), nameof(ConditionsEs), nameof(ConditionsEn) }) OnPropertyChanged(p);
        TraduireConditionsCommand.NotifyCanExecuteChanged();   // « Traduire manquantes » s’éteint dès qu’il n’y a plus de manque
        Donnees.Signaler();
    }

    /// <summary>La langue de l’utilisateur : il écrit les conditions dans la sienne.</summary>
    private static string LangueUtilisateur => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;

    /// <summary>Les langues dont les conditions sont vides, hors la source : sans le <c>!= source</c>,
    ///            <see cref="TraduireConditions"/> réécrirait la source dans elle-même. Aucune si la source est vide.</summary>
    public static string[] LanguesATraduire(Societe s, string source)
    {
        // Blank or whitespace-only text in the source language yields no target, which also
        // disables the translate command through PeutTraduireConditions.
        if (s.ConditionsDans(source).Trim() == "") return [];
        // Only blank fields are targets, so conditions already written in any language are never
        // overwritten by a translation.
        return new[] { "fr", "es", "en" }.Where(l => l != source && s.ConditionsDans(l).Trim() == "").ToArray();
    }

    /// <summary>Il faut du texte dans la langue de l’utilisateur ET au moins une des trois à remplir.</summary>
    private bool PeutTraduireConditions => PeutEcrire && LanguesATraduire(Societe, LangueUtilisateur).Length > 0;

    /// <summary>Traduit dans les langues du client qui manquent ce que l’utilisateur a écrit dans la sienne.</summary>
    [RelayCommand(CanExecute = nameof(PeutTraduireConditions))] private async Task TraduireConditions()
    {
        // Sans clé DeepL enregistrée, rien à traduire.
        var source = LangueUtilisateur;
        try
        {
            // The key is checked before any request, so a missing key gives an explanation instead
            // of a server error for each language.
            if (!Stockage.SecretDefini(Societe.Id, Traduction.CleDeepL)) { await Fenetres.Informer(T.Trad_SansCle); return; }
            var traduites = new List<(string Langue, string Texte)>();
            foreach (var cible in LanguesATraduire(Societe, source))
            {
                // One request is made per missing language, each sending the single source text
                // and keeping the first result.
                var traduit = await TraductionServeur.Textes(Societe.Id, [Societe.ConditionsDans(source)], source, cible);
                traduites.Add((cible, traduit[0]));
            }
            // Translations are collected first and written only after every call has succeeded, so
            // a failure on the second language leaves no field half filled.
            foreach (var (langue, texte) in traduites)
            {
                if (langue == "fr") Societe.ConditionsFr = texte;
                else if (langue == "es") Societe.ConditionsEs = texte;
                else Societe.ConditionsEn = texte;
            }
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or InvalidOperationException
                                        or System.Text.Json.JsonException or Npgsql.NpgsqlException or TimeoutException)
        { await Fenetres.Informer(Langues.F(T.Trad_EchecSimple, ex.Message)); return; }
        ConditionsChangees();   // les champs ne changent pas tout seuls : c’est là ce qui les affiche, puis marque la fiche modifiée
    }

    /// <summary>L’état de la clé DeepL, et la nouvelle à enregistrer.</summary>
    [ObservableProperty] public partial string CleDeepLAffiche { get; set; } = "";
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(EnregistrerCleDeepLCommand))] public partial string NouvelleCleDeepL { get; set; } = "";
    private bool PeutEnregistrerCleDeepL => PeutEcrire && NouvelleCleDeepL.Trim() != "";

    /// <summary>Enregistre la clé DeepL de la société, à part : celle du SMTP se saisit seule.</summary>
    [RelayCommand(CanExecute = nameof(PeutEnregistrerCleDeepL))]
    private async Task EnregistrerCleDeepL()
    {
        // The key is trimmed both for the CanExecute test and for storage, so a pasted key with
        // surrounding spaces is stored without them.
        try { Stockage.EcrireSecret(Societe.Id, Traduction.CleDeepL, NouvelleCleDeepL.Trim()); }
        catch (Exception ex) when (ex is Npgsql.NpgsqlException or TimeoutException) { await Fenetres.Informer(Base.Message(ex)); return; }
        // The field is cleared only on success, so a failed write leaves the typed key in place.
        // Clearing also disables the command through the generated notification.
        NouvelleCleDeepL = "";
        // This rereads both indicators, since LireMotDePasse covers the SMTP password and the
        // DeepL key together.
        LireMotDePasse();
    }

    /// <summary>Un secret ne se lit ni ne se réécrit : on le remplace.</summary>
    private bool PeutEnregistrerMotDePasse => PeutEcrire && NouveauMotDePasse != "";

    [RelayCommand(CanExecute = nameof(PeutEnregistrerMotDePasse))]
    private async Task EnregistrerMotDePasse()
    {
        // The password is stored exactly as typed, spaces included. Only an empty string disables
        // the command.
        try { Stockage.EcrireSecret(Societe.Id, Stockage.CleSmtp, NouveauMotDePasse); }
        catch (Exception ex) when (ex is Npgsql.NpgsqlException or TimeoutException) { await Fenetres.Informer(Base.Message(ex)); return; }
        // The password is cleared only after a successful write; on a database error the typed
        // password stays in the field.
        NouveauMotDePasse = "";
        LireMotDePasse();
    }

    /// <summary>L’image du logo, en octets. Null = pas de logo.</summary>
    public byte[]? Logo => Societe.Logo;

    /// <summary>Choisit une image et l’enregistre comme logo de la société, si elle ne dépasse pas 2 Mo.</summary>
    [RelayCommand]
    private async Task ChoisirLogo()
    {
        var path = await Fenetres.ChoisirImage();
        if (path == null) return;
        byte[] octets;
        try { octets = await File.ReadAllBytesAsync(path); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { await Fenetres.Informer(ex.Message); return; }
        // The limit is 2 MiB, or 2,097,152 bytes. A file of 3,250,585 bytes is reported as "3.1".
        if (octets.Length > Donnees.TailleMaxLogo)
        { await Fenetres.Informer(Langues.F(T.Inc_LogoTropLourd, ((decimal)octets.Length / (1024 * 1024)).ToString("0.0"))); return; }
        // Only the in-memory record changes; the logo is persisted with the next save of the
        // record.
        Societe.Logo = octets;
        OnPropertyChanged(nameof(Logo));
    }

    /// <summary>Retire le logo de la société.</summary>
    [RelayCommand]
    private void RetirerLogo()
    {
        Societe.Logo = null;
        OnPropertyChanged(nameof(Logo));
    }

    /// <summary>Envoie un courriel de test aux responsables.
    ///            Enregistre d’abord : l’envoi lui-même relit la société depuis le serveur.</summary>
    [RelayCommand]
    private async Task EnvoyerEmailTest()
    {
        // The send stops unless the record is saved and unmodified. The server reads the SMTP
        // settings itself, so unsaved values on screen would not be the ones tested.
        if (!await EnregistreeAvantAction(RefusEmailTest)) return;
        var s = Societe;
        if (string.IsNullOrWhiteSpace(s.SmtpServeur) || string.IsNullOrWhiteSpace(s.SmtpExpediteur))
        { await Fenetres.Informer(T.Soc_SmtpManque); return; }
        var destinataires = Courriel.Adresses(Donnees.Responsables.Select(r => r.Email));
        // The addresses come only from the managers' e-mails. If none gives a usable address,
        // nothing is sent.
        if (destinataires.Count == 0) { await Fenetres.Informer(T.Soc_AucunEmail); return; }
        try
        {
            // The send runs on a thread-pool thread so the SMTP exchange does not freeze the UI
            // thread. Any exception returns through the await to the catch below.
            await Task.Run(() => CourrielServeur.Envoyer(s.Id, s.SmtpExpediteur, destinataires, T.Soc_TestObjet, Langues.F(T.Soc_TestCorps,
                s.Nom, s.SmtpExpediteur), null, null, null));
            await Fenetres.Informer(Langues.F(T.Soc_TestEnvoye, string.Join(", ", destinataires)));
        }
        catch (Exception ex) { await Fenetres.Informer(Langues.F(T.Soc_TestEchec, ex.InnerException?.Message ?? ex.Message)); }
    }

    /// <summary>Aucun test sur du texte non enregistré : ce que le serveur relit doit être ce qui s’affiche.</summary>
    private string? RefusEmailTest()
    {
        VerifierModifie();
        // VerifierModifie refreshes Modifie before it is read. Returning null lets the send go
        // ahead; any text is the refusal shown to the user.
        return !Modifie ? null : T.Soc_EnregistrezAvantTest;
    }

    public override void Rafraichir()
    {
        OnPropertyChanged(nameof(Compteur));   // le compteur a pu être augmenté par l’envoi d’une facture
        // The preview depends on the counter, so it follows the counter whenever that is
        // refreshed.
        OnPropertyChanged(nameof(Apercu));
        base.Rafraichir();
    }

    /// <summary>La fiche société imprimable : coordonnées, facturation, banque et mentions légales.</summary>
    protected override string HtmlImpression() =>
        "<h1>" + Impression.E(Societe.Nom) + "</h1><p class=discret>" + Langues.F(T.Imp_FicheSociete, Impression.Date(DateTime.Today)) + "</p>\n" +
        "<h2>" + T.Commun_Coordonnees + "</h2><p>" + Impression.Coordonnees(Societe, null) + "</p>\n" +
        "<h2>" + T.Soc_Facturation + "</h2><p>" + Impression.E(Apercu) + "</p>\n" +
        "<h2>" + T.Imp_Banque + "</h2><p>" + Langues.Deux(T.Commun_Iban, null) + Impression.E(Societe.Iban) + "</p>\n" +
        "<h2>" + T.Imp_MentionsLegales + "</h2><p>" + Impression.E(Societe.Mentions) + "</p>";
}
