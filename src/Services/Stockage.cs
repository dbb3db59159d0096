using System.Text.Json;
using System.Text.Json.Nodes;
using DalsaLix.Models;

/// <summary>
/// L'accès aux données : les fiches, leurs pièces, les photos et les secrets
/// SMTP passent par l'API HTTP du serveur.
/// </summary>
namespace DalsaLix.Services;

/// <summary>
/// All data goes through the server's HTTP API. Fiches are matched by table name plus Id, because
/// the same Id can appear in several tables. The three maps Colonnes, Types and Table() must list
/// the same tables under the same names.
/// </summary>
public static class Stockage
{
    /// Nos colonnes de fiche, <b>le même tableau que le serveur</b> : une
    /// fiche se range (serveur) et se relit (ici) sur les mêmes colonnes,
    /// dans le même ordre. C'est le contrat de <c>FichesJson</c>.
    internal static readonly Dictionary<string, string[]> Colonnes = new()
    {
        ["tiers"] = ["fournisseur", "apporteur", "particulier", "nom", "societe", "numero_fiscal", "email", "telephone", "adresse", "code_postal", "ville", "pays", "iban", "notes", "categorie_id", "langue", "potentiel", "libelles_banque_oublies"],
        ["document"] = ["type", "sens", "numero", "date", "echeance", "tiers_id", "statut", "objet", "conditions", "notes", "devis_origine_id", "total_ttc_document", "categorie_id", "chantier_id", "affaire_id", "devis_precedent_id", "langue_traduction", "conditions_traduction", "objet_traduction", "periode_generee", "recurrence_mois", "recurrence_jour", "recurrence_fin", "export_gestor", "numero_gestor", "autres_numeros_gestor"],
        ["commande"] = ["numero", "date", "tiers_id", "designation", "montant_ht", "taux_tva", "notes", "categorie_id", "chantier_id", "montant_ttc"],
        ["reglement"] = ["date", "montant", "mode", "reference", "sens", "tiers_id", "facture_id", "salarie_id", "bulletin_id", "notes", "mouvement_id", "commande_id", "compte_courant_id", "impot_id"],
        ["salarie"] = ["nom", "numero_fiscal", "numero_securite_sociale", "poste", "date_entree", "date_sortie", "iban", "email", "telephone", "adresse", "code_postal", "ville", "notes", "taux_horaire", "marge", "jours_vacances_an", "report_jours", "report_annee", "langue"],
        ["bulletin"] = ["salarie_id", "periode", "paga_extra", "brut", "cotisations_salariales", "retenue_irpf", "net_a_payer", "cotisations_patronales", "notes", "numero_gestor", "export_gestor"],
        ["mouvement_bancaire"] = ["compte", "date", "date_valeur", "montant", "libelle", "reference", "cle", "classement", "tiers_id", "reference_gestor", "releve_pdf_id", "releve_page", "releve_haut"],
        ["compte_courant"] = ["date", "libelle", "montant", "report", "notes", "numero_gestor", "export_gestor", "contrepartie"],
        ["impot"] = ["date", "organisme", "modele", "periode", "libelle", "montant", "notes", "numero_gestor", "export_gestor", "calcule"],
        ["categorie"] = ["nom", "main_oeuvre"],
        ["chantier"] = ["nom", "type", "adresse", "code_postal", "ville", "date_ouverture", "date_fermeture", "notes", "heures_prevues", "prix_vente_prevu", "budget_prevu", "tva_recuperable", "date_fin_reelle", "date_reception", "prix_achat", "frais_achat"],
        ["societe"] = ["nom", "autres_noms", "numero_fiscal", "adresse", "code_postal", "ville", "pays", "telephone", "email", "iban", "mentions", "compteur_facture", "smtp_serveur", "smtp_port", "smtp_identifiant", "smtp_expediteur", "jours_avertissement_defaut", "langue_recapitulatif", "logo", "conditions_fr", "conditions_es", "conditions_en", "tiers_tgss_id", "tiers_hacienda_id", "masque_facture", "numero_gestor_client", "masque_gestor_client", "numero_gestor_fournisseur", "masque_gestor_fournisseur", "associe_compte_courant", "iban_associe_compte_courant", "jours_feries"],
        ["responsable"] = ["nom", "email", "langue", "telephone", "autres_emails"],
        ["origine_contact"] = ["nom"],
        ["scenario"] = ["nom", "notes"],
        ["unite"] = ["nom"],
        ["corps_metier"] = ["nom"],
        ["demande_prix"] = ["affaire_id", "tiers_id", "corps_metier_id", "descriptif", "mots_cles", "numero", "date", "montant_ht"],
        ["affaire"] = ["numero", "intitule", "tiers_id", "payeur_id", "etape", "date_creation", "origine_id", "apporteur_id", "client_existant", "adresse", "code_postal", "ville", "chantier_id", "pourcentage_reussite", "montant_estime", "date_signature_prevue", "date_debut_prevue", "duree_semaines", "date_fin_prevue", "date_signature", "montant_signe", "devis_valide_id", "motif_perte", "notes"],
        ["note_suivi"] = ["affaire_id", "tiers_id", "chantier_id", "responsable_id", "date", "texte", "date_action", "jours_avertissement", "cloturee", "date_cloture", "averti_le", "heure_rdv", "duree_rdv", "rappel_envoye_le", "confirme_le"],
        ["heures_chantier"] = ["chantier_id", "salarie_id", "date", "heures", "taux_horaire", "marge", "notes", "planning_id"],
        ["planning"] = ["salarie_id", "chantier_id", "du", "au", "heures_par_jour", "week_end", "notes"],
        ["absence"] = ["salarie_id", "type", "du", "au", "notes"],
        ["budget_chantier"] = ["chantier_id", "categorie_id", "date", "montant", "initial", "raison"],
    };

    /// Le type de fiche de chaque table.
    private static readonly Dictionary<string, Type> Types = new()
    {
        ["tiers"] = typeof(Tiers),
        ["document"] = typeof(Document),
        ["commande"] = typeof(Commande),
        ["reglement"] = typeof(Reglement),
        ["salarie"] = typeof(Salarie),
        ["bulletin"] = typeof(BulletinSalaire),
        ["compte_courant"] = typeof(LigneCompteCourant),
        ["impot"] = typeof(Impot),
        ["mouvement_bancaire"] = typeof(MouvementBancaire),
        ["societe"] = typeof(Societe),
        ["categorie"] = typeof(Categorie),
        ["chantier"] = typeof(Chantier),
        ["responsable"] = typeof(Responsable),
        ["origine_contact"] = typeof(OrigineContact),
        ["scenario"] = typeof(Scenario),
        ["unite"] = typeof(Unite),
        ["corps_metier"] = typeof(CorpsMetier),
        ["demande_prix"] = typeof(DemandePrix),
        ["affaire"] = typeof(Affaire),
        ["note_suivi"] = typeof(NoteSuivi),
        ["heures_chantier"] = typeof(HeuresChantier),
        ["absence"] = typeof(Absence),
        ["planning"] = typeof(Planning),
        ["budget_chantier"] = typeof(PosteBudget),
    };

    /// <summary>
    /// This is the secret key the SMTP password is stored under, for use with EcrireSecret and
    /// SecretDefini.
    /// </summary>
    public const string CleSmtp = "smtp_mot_de_passe";

    // --- Sérialisation vers l'API ------------------------------------

    /// Les enveloppes des fiches (voir <c>FichesJson</c>).
    private static JsonArray Enveloppes(IEnumerable<object> fiches)
    {
        // The envelopes keep the order of the fiches, and the server's replies are matched by that
        // position.
        var a = new JsonArray();
        foreach (var j in fiches.Select(f => FichesJson.Ecrire(f))) a.Add(j);
        return a;
    }

    /// La fiche correspondant à une table et un identifiant, dans nos listes.
    private static Func<string, int, object?> Parmi(IEnumerable<object> fiches)
        => (t, id) => fiches.FirstOrDefault(f => Table(f) == t && Id(f) == id);

    // --- Chargement --------------------------------------------------

    /// L'état d'une société, ses imports d'email compris.
    public static DonneesSociete Charger(int societeId)
        => Api.Appeler<DonneesSociete>("stockage/charger", new { societeId })!;

    /// La dernière écriture d'une fiche, ou null si le serveur n'en a pas.
    public static object? Relire(string table, int id)
        => Api.Appeler("stockage/relire", new { table, id }) is JsonObject o ? FichesJson.Lire(o) : null;

    /// L'import correspondant à un message.
    public static ImportEmail? ImportParMessage(int societeId, string messageId)
        => Api.Appeler<ImportEmail?>("stockage/import-par-message", new { societeId, messageId });

    /// Enregistre un import terminé — <c>i.Id</c> vaut ensuite son identifiant.
    public static void EnregistrerImport(int societeId, ImportEmail i)
        => i.Id = Api.Appeler<int>("stockage/enregistrer-import", new { societeId, import = i });

    /// Les imports que personne n'a encore consultés.
    public static List<ImportEmail> ImportsNonVus(int societeId)
        => Api.Appeler<List<ImportEmail>>("stockage/imports-non-vus", new { societeId })!;

    /// Les imports consultés — ils ne reviennent plus.
    public static void MarquerVus(IEnumerable<int> ids)
        => Api.Appeler("stockage/marquer-vus", new { ids = ids.ToList() });

    /// Note un solde bancaire de la société.
    public static void NoterSolde(int societeId, SoldeBancaire s)
        => Api.Appeler("stockage/noter-solde", new { societeId, solde = s });

    /// <summary>
    /// The company fiche is sent as an envelope, and the server's int reply is returned unchanged.
    /// </summary>
    public static int NoterOrganismes(Societe s)
        => Api.Appeler<int>("stockage/noter-organismes", new { societe = FichesJson.Ecrire(s) });

    /// Un identifiant neuf pour la table, au moment de créer la fiche.
    public static int NouvelId(string table)
        => Api.Appeler<int>("stockage/nouvel-id", new { table })!;

    /// <c>nombre</c> identifiants neufs pour la table.
    public static List<int> NouveauxIds(string table, int nombre)
        => Api.Appeler<List<int>>("stockage/nouveaux-ids", new { table, nombre })!;

    /// Efface les numéros Gestor de la société ; chaque fiche concernée
    /// repart sur la version renvoyée.
    public static Dictionary<string, Dictionary<int, int>> EffacerNumerosGestor(int societeId)
        => Api.Appeler<Dictionary<string, Dictionary<int, int>>>("stockage/effacer-numeros-gestor", new { societeId })!;

    /// <summary>
    /// Marque des fiches comme contenues dans un export Gestor, chacune avec
    /// son numéro. Le serveur répond la version de chaque fiche touchée.
    /// </summary>
    public static Dictionary<string, Dictionary<int, int>> MarquerExportGestor(
        int societeId, IReadOnlyList<(object fiche, string numero)> pieces)
        => Api.Appeler<Dictionary<string, Dictionary<int, int>>>("stockage/marquer-export-gestor", new
        {
            societeId,
            pieces = pieces.Select(p => new { fiche = FichesJson.Ecrire(p.fiche), numero = p.numero }).ToList(),
        }, Parmi(pieces.Select(p => p.fiche)))!;

    /// Les parents encore neufs (version 0) des fiches, ancêtres d'abord,
    /// hors des fiches données elles-mêmes.
    // Deux fiches peuvent porter le même identifiant (chacune dans sa
    // table) : le suivi des fiches vues se fait donc par référence.
    private static List<object> ParentsNeufs(IReadOnlyCollection<object> fiches,
        Func<string, int, object?> parent, bool ignorerProvisoires = true)
    {
        // This is a copy, so the caller's sequence is enumerated only once.
        var liste = fiches.ToList();
        var faites = new HashSet<object>(ReferenceEqualityComparer.Instance);
        var parents = new List<object>();
        void Examiner(object f, bool estParent)
        {
            // This guard comes first, so a fiche reached twice, including through a cycle of new
            // fiches pointing at each other, is examined only once and added to the parent list at
            // most once.
            if (!faites.Add(f)) return;
            // Un document provisoire n'entraîne pas ses parents.
            if (ignorerProvisoires && f is Document { Provisoire: true }) return;
            foreach (var (t, id) in References(f))
            {
                // An Id of 0 means "no reference", so it is skipped. Negative Ids are skipped too.
                if (id <= 0) continue;
                var r = parent(t, id);
                // Only fiches the server has never stored (version 0) are followed. A saved parent
                // ends the walk, so its own parents are not sent again.
                if (r != null && Version(r) == 0) Examiner(r, true);
            }
            // A fiche is added after all its parents, so the list is ordered ancestors first. For
            // example, if a document needs a new affaire and that affaire needs a new tiers, the
            // result is tiers, then affaire.
            if (estParent) parents.Add(f);
        }
        foreach (var f in liste) Examiner(f, false);
        // The starting fiches are sent on their own, so they are removed here even when another
        // starting fiche refers to them. The comparison is by reference, because two different
        // fiches can be equal in Id.
        return [.. parents.Where(p => !liste.Contains(p, ReferenceEqualityComparer.Instance))];
    }

    /// <summary>
    /// Écrit des fiches en un seul envoi pour la société : les fiches, leurs
    /// parents encore neufs (un payeur désigné avant d'être enregistré, par
    /// exemple), les pièces attachées à chacune et les fiches
    /// <c>aSupprimer</c>. Les versions rendues par le serveur sont reportées
    /// sur chaque fiche, et le numéro attribué à une affaire.
    /// </summary>
    public static void Enregistrer(int societeId, IEnumerable<object> fiches,
        Func<string, int, object?> parent,
        Func<object, IEnumerable<(string Nom, string Designation, byte[] Contenu)>>? pieces = null,
        IEnumerable<object>? aSupprimer = null)
    {
        var liste = fiches.ToList();
        // Les parents neufs partent avec l'envoi, après les fiches.
        var neufs = ParentsNeufs(liste, parent);
        // The order here is the given fiches, then the new parents. The piece owner indexes below
        // and the versions the server returns follow this same order.
        var fichesAEnvoyer = liste.Concat(neufs).ToList();
        // Deleted fiches are sent but get no version back.
        var effacees = aSupprimer?.ToList() ?? [];
        // Proprio is the index of the owning fiche in fichesAEnvoyer, not its Id. A new fiche can
        // still share an Id with a fiche from another table, so the index is what identifies it.
        var piecesAEnvoyer = fichesAEnvoyer
            .SelectMany((f, i) => (pieces?.Invoke(f) ?? [])
                .Select(p => new { Proprio = i, p.Nom, p.Designation, p.Contenu }))
            .ToList();
        // fiches and parentsNeufs go in two separate arrays. The server's versions come back as
        // one list covering fiches first, then parentsNeufs.
        var v = Api.Appeler("stockage/enregistrer", new
        {
            societeId,
            fiches = Enveloppes(liste),
            parentsNeufs = Enveloppes(neufs),
            pieces = piecesAEnvoyer,
            aSupprimer = Enveloppes(effacees),
        }, Parmi(fichesAEnvoyer.Concat(effacees)))!;
        // If "versions" or "numeros" is missing from the reply, this throws. Both arrays must have
        // one entry per sent fiche, in send order.
        var versions = v["versions"]!.AsArray();
        var numeros = v["numeros"]!.AsArray();
        // If the server returns fewer versions than sent fiches, indexing throws partway through,
        // and the fiches before that point have already been updated.
        for (int i = 0; i < fichesAEnvoyer.Count; i++)
        {
            Version(fichesAEnvoyer[i], versions[i]!.GetValue<int>());
            if (fichesAEnvoyer[i] is Affaire a)
            {
                // A null entry means no number was assigned, so the affaire keeps its current
                // Numero.
                var numero = numeros[i]?.GetValue<string>();
                if (numero != null) a.Numero = numero;
            }
        }
    }

    /// Lit les photos d'un document, rangées dans ses lignes, une seule fois.
    public static void LirePhotos(Document d)
    {
        if (d.PhotosLues) return;
        // A document with version 0 was never stored, so there is nothing to fetch. It is still
        // marked as read below.
        if (d.Version > 0) // nouveau document : rien à lire
        {
            var reponse = Api.Appeler("stockage/photos-document", new { documentId = d.Id })!;
            RangerPhotos(d, [.. reponse["photos"]!.AsArray()
                .Select(p => (p!["Rang"]!.GetValue<int>(), Convert.FromBase64String(p["Contenu"]!.GetValue<string>())))]);
            d.PhotosImprimees = [
                ..reponse["imprimees"]!.AsArray().Select(x => x!.GetValue<int>())];
        }
        // This is set in both branches, so later calls make no request until PhotosLues is reset.
        d.PhotosLues = true;
    }

    /// Supprime une fiche.
    public static void Supprimer(int societeId, object fiche)
        => Api.Appeler("stockage/supprimer", new { societeId, fiche = FichesJson.Ecrire(fiche) },
            Parmi([fiche]));

    /// <summary>
    /// Valide une facture d'un seul bloc : le numéro est pris au compteur,
    /// les fiches neuves dont elle dépend partent avec elle, et le document
    /// n'est plus provisoire. Les versions rendues sont reportées ; renvoie
    /// le numéro, le suivant du compteur et la version de la société.
    /// </summary>
    public static (string Numero, int Suivant, int VersionSociete) ValiderFacture(
        int societeId, Document d, Func<string, int, object?> parent)
    {
        // The document is the starting fiche, so it is never in parentsNeufs itself.
        // ignorerProvisoires is false because an invoice being validated is still provisional.
        var parentsNeufs = ParentsNeufs([d], parent, ignorerProvisoires: false);
        var r = Api.Appeler("stockage/valider-facture",
            new { societeId, fiche = FichesJson.Ecrire(d), parentsNeufs = Enveloppes(parentsNeufs) },
            Parmi(parentsNeufs.Prepend(d)))!;
        var numero = r["numero"]!.GetValue<string>();
        // Numero and Provisoire are updated only after the call succeeds. A failed call leaves the
        // document unchanged.
        d.Numero = numero;
        d.Provisoire = false;
        var v = r["versions"]!.AsArray();
        // The order here (document first, then parents) matches the order of the versions array
        // the server returns. Parmi above uses the same order.
        var fiches = parentsNeufs.Prepend(d).ToList();
        for (int i = 0; i < fiches.Count; i++) Version(fiches[i], v[i]!.GetValue<int>());
        // The server also returns the counter's next value and the new company version, because
        // validation changes the societe fiche.
        return (numero, r["suivant"]!.GetValue<int>(), r["versionSociete"]!.GetValue<int>());
    }

    /// Le secret de la société est-il en place sur le serveur ?
    public static bool SecretDefini(int societeId, string cle)
        => Api.Appeler<bool>("stockage/secret-defini", new { societeId, cle });

    /// Écrit <c>valeur</c> sous <c>cle</c> pour la société, comme un mot de
    /// passe SMTP.
    public static void EcrireSecret(int societeId, string cle, string valeur)
        => Api.Appeler("stockage/ecrire-secret", new { societeId, cle, valeur });

    /// <summary>
    /// Joint une pièce à une fiche existante : un devis signé scanné, un
    /// tarif de fournisseur.
    /// </summary>
    public static void AjouterPiece(int societeId, object proprietaire, string nom,
        string designation, byte[] contenu)
        => Api.Appeler("stockage/ajouter-piece",
            new { societeId, proprietaire = FichesJson.Ecrire(proprietaire), nom, designation, contenu });

    /// Déplace les pièces d'un document vers un impôt.
    public static void DeplacerVersImpot(int documentId, int impotId)
        => Api.Appeler("stockage/deplacer-vers-impot", new { documentId, impotId });

    /// <summary>
    /// The piece is named by its file name only, with no company or owner.
    /// </summary>
    public static void RenommerPiece(string nom, string designation)
        => Api.Appeler("stockage/renommer-piece", new { nom, designation });

    /// <summary>
    /// The piece is named by file name, as in RenommerPiece.
    /// </summary>
    public static void RetirerPiece(string nom)
        => Api.Appeler("stockage/retirer-piece", new { nom });

    /// <summary>
    /// This replaces the stored bytes of the piece named nom.
    /// </summary>
    public static void ModifierPiece(string nom, byte[] contenu)
        => Api.Appeler("stockage/modifier-piece", new { nom, contenu });

    /// <summary>
    /// Returns null when the server gives no name for this statement.
    /// </summary>
    public static string? NomRelevePdf(int id)
        => Api.Appeler<string?>("stockage/nom-releve-pdf", new { id });

    /// Les noms des relevés PDF de la société.
    public static List<string> NomsRelevesPdf(int societeId)
        => Api.Appeler<List<string>>("stockage/noms-releves-pdf", new { societeId })!;

    /// Les relevés PDF de la société, par identifiant.
    public static Dictionary<int, string> RelevesPdf(int societeId)
        => Api.Appeler<Dictionary<int, string>>("stockage/releves-pdf", new { societeId })!;

    /// L'original d'une pièce désignée par son nom de fichier.
    public static byte[] LirePiece(string nom)
        => Api.Appeler<byte[]>("stockage/lire-piece", new { nom })!;

    /// Garde un relevé PDF ; renvoie son identifiant.
    public static int GarderRelevePdf(int societeId, string nom, byte[] contenu)
        => Api.Appeler<int>("stockage/garder-releve-pdf", new { societeId, nom, contenu })!;

    /// <summary>
    /// The statement is identified by its Id alone.
    /// </summary>
    public static void ModifierRelevePdf(int id, byte[] contenu)
        => Api.Appeler("stockage/modifier-releve-pdf", new { id, contenu });

    /// <summary>
    /// Returns null when the server has no content for this Id.
    /// </summary>
    public static byte[]? LireRelevePdf(int id)
        => Api.Appeler<byte[]?>("stockage/lire-releve-pdf", new { id });

    /// Les fiches dont on veut les photos, telles que le serveur les attend.
    private static object FichesPhotos(IReadOnlyCollection<(Proprietaire Proprietaire, int Id)> fiches)
        => fiches.Select(f => new { Proprietaire = f.Proprietaire, Id = f.Id }).ToList();

    /// Le chantier, chargé d'un trait.
    public static DonneesSociete ChargerChantier() => Api.Appeler<DonneesSociete>("stockage/charger-chantier", new { })!;

    /// Garde une photo : l'original, son format, une miniature et son
    /// annotation. <c>cleEnvoi</c> permet au serveur de reconnaître un envoi
    /// rejoué. Renvoie l'identifiant de la photo.
    public static int AjouterPhoto(int societeId, Proprietaire p, int proprietaireId,
        byte[] original, string format, byte[] miniature, string annotation, DateTime priseLe,
        string? cleEnvoi = null)
        => Api.Appeler<int>("stockage/ajouter-photo",
            new { societeId, proprietaire = p, proprietaireId, original, format, miniature, annotation, priseLe, cleEnvoi })!;

    /// Les photos des fiches données.
    public static List<Photo> LirePhotos(int societeId, IReadOnlyCollection<(Proprietaire Proprietaire, int Id)> fiches)
        => fiches.Count == 0 ? [] : Api.Appeler<List<Photo>>("stockage/lire-photos",
            new { societeId, fiches = FichesPhotos(fiches) })!;

    /// Les <c>nombre</c> photos les plus récentes des fiches données.
    public static List<Photo> LireDernieresPhotos(int societeId, IReadOnlyCollection<(Proprietaire Proprietaire, int Id)> fiches, int nombre)
        => fiches.Count == 0 ? [] : Api.Appeler<List<Photo>>("stockage/lire-photos",
            new { societeId, fiches = FichesPhotos(fiches), nombre })!;

    /// Le nombre de photos des fiches données.
    public static int CompterPhotos(int societeId, IReadOnlyCollection<(Proprietaire Proprietaire, int Id)> fiches)
        => Api.Appeler<int>("stockage/compter-photos", new { societeId, fiches = FichesPhotos(fiches) })!;

    /// L'original d'une photo et son format.
    public static (byte[] Octets, string Format)? LireOriginal(int photoId)
    {
        // When the reply is anything other than a JSON object, such as null, the photo is treated
        // as not found.
        if (Api.Appeler("stockage/lire-original", new { photoId }) is not JsonObject r) return null;
        // The original comes back as Base64 text and is decoded here. A missing field throws.
        return (Convert.FromBase64String(r["Octets"]!.GetValue<string>()), r["Format"]!.GetValue<string>());
    }

    /// Remplace l'annotation d'une photo.
    public static void AnnoterPhoto(int photoId, string annotation)
        => Api.Appeler("stockage/annoter-photo", new { photoId, annotation });

    /// <summary>
    /// The photo is identified by its Id alone.
    /// </summary>
    public static void SupprimerPhoto(int photoId) => Api.Appeler("stockage/supprimer-photo", new { photoId });

    /// <summary>
    /// Les photos qu'un document imprime : l'original, son format, sa date
    /// de prise et son annotation.
    /// </summary>
    public static List<(byte[] Original, string Format, DateTime PriseLe, string Annotation)> PhotosAImprimer(int documentId)
        => Api.Appeler("stockage/photos-a-imprimer", new { documentId })!.AsArray()
            .Select(p => (Original: Convert.FromBase64String(p!["Original"]!.GetValue<string>()),
                Format: p["Format"]!.GetValue<string>(),
                PriseLe: p["PriseLe"]!.GetValue<DateTime>(),
                Annotation: p["Annotation"]!.GetValue<string>()))
            .ToList();

    /// Les documents qui impriment la photo.
    public static List<string> DocumentsImprimant(int photoId)
        => Api.Appeler<List<string>>("stockage/documents-imprimant", new { photoId })!;

    /// Déplace les photos d'un client vers un autre.
    public static void DeplacerPhotosClient(int depuis, int vers)
        => Api.Appeler("stockage/deplacer-photos-client", new { depuis, vers });

    /// Le nom de table d'une fiche.
    public static string Table(object fiche) => fiche switch
    {
        Tiers => "tiers",
        Document => "document",
        Commande => "commande",
        Reglement => "reglement",
        Salarie => "salarie",
        BulletinSalaire => "bulletin",
        LigneCompteCourant => "compte_courant",
        Impot => "impot",
        MouvementBancaire => "mouvement_bancaire",
        Societe => "societe",
        Categorie => "categorie",
        Chantier => "chantier",
        Responsable => "responsable",
        OrigineContact => "origine_contact",
        Scenario => "scenario",
        Unite => "unite",
        CorpsMetier => "corps_metier",
        DemandePrix => "demande_prix",
        Affaire => "affaire",
        NoteSuivi => "note_suivi",
        HeuresChantier => "heures_chantier",
        Absence => "absence",
        Planning => "planning",
        PosteBudget => "budget_chantier",
        _ => throw new ArgumentException("Type de fiche inconnu : " + fiche.GetType().Name),
    };

    /// <summary>
    /// This uses the Types map. A table missing from it throws instead of returning null.
    /// </summary>
    public static Type TypeDeTable(string table)
        => Types.TryGetValue(table, out var t) ? t : throw new ArgumentException("Table inconnue : " + table);

    /// <summary>
    /// This checks the same Types map as TypeDeTable, so the two give the same answer for the same
    /// table.
    /// </summary>
    public static bool TableConnue(string table) => Types.ContainsKey(table);

    /// <summary>
    /// Every fiche type must have an int property named Id. A missing property throws through the
    /// null-forgiving access.
    /// </summary>
    public static int Id(object fiche) => (int)fiche.GetType().GetProperty("Id")!.GetValue(fiche)!;

    /// <summary>
    /// Every fiche type must have an int property named Version. Version 0 means the fiche has
    /// never been stored on the server.
    /// </summary>
    public static int Version(object fiche) => (int)fiche.GetType().GetProperty("Version")!.GetValue(fiche)!;

    /// <summary>
    /// This setter is private. Versions are changed only from server replies.
    /// </summary>
    private static void Version(object fiche, int v) => fiche.GetType().GetProperty("Version")!.SetValue(fiche, v);

    /// Les relations d'une fiche : la table et l'identifiant de chaque fiche
    /// qu'elle désigne (0 quand il n'y en a pas).
    private static IEnumerable<(string Table, int Id)> References(object fiche) => fiche switch
    {
        Tiers t => new[] { ("categorie", t.CategorieId ?? 0) },
        Affaire a => new[] { ("tiers", a.TiersId), ("tiers", a.PayeurId ?? 0), ("tiers", a.ApporteurId ?? 0),
            ("origine_contact", a.OrigineId ?? 0), ("chantier", a.ChantierId ?? 0) }
            .Concat(a.ResponsableIds.Select(id => ("responsable", id)))
            .Concat(a.Intervenants.Select(i => ("tiers", i.TiersId ?? 0))),
        Document d => new[] { ("tiers", d.TiersId), ("document", d.DevisOrigineId ?? 0),
            ("categorie", d.CategorieId ?? 0), ("chantier", d.ChantierId ?? 0),
            ("affaire", d.AffaireId ?? 0), ("document", d.DevisPrecedentId ?? 0) }
            .Concat(d.Lignes.Select(l => ("unite", l.UniteId ?? 0)))
            .Concat(d.Lignes.SelectMany(l => l.MainOeuvre).Select(m => ("salarie", m.SalarieId)))
            .Concat(d.Lignes.SelectMany(l => l.Detail).Select(x => ("categorie", x.CategorieId ?? 0)))
            .Concat(d.CommandeIds.Select(id => ("commande", id))),
        Commande c => new[] { ("tiers", c.TiersId), ("categorie", c.CategorieId ?? 0),
            ("chantier", c.ChantierId ?? 0) },
        Chantier ch => ch.ResponsableIds.Select(id => ("responsable", id)),
        Reglement r => new[] { ("tiers", r.TiersId), ("document", r.FactureId ?? 0), ("salarie", r.SalarieId ?? 0),
            ("bulletin", r.BulletinId ?? 0), ("mouvement_bancaire", r.MouvementId ?? 0),
            ("commande", r.CommandeId ?? 0), ("compte_courant", r.CompteCourantId ?? 0),
            ("impot", r.ImpotId ?? 0) },
        BulletinSalaire b => new[] { ("salarie", b.SalarieId) },
        MouvementBancaire m => new[] { ("tiers", m.TiersId ?? 0) },
        NoteSuivi n => new[] { ("affaire", n.AffaireId ?? 0), ("tiers", n.TiersId ?? 0),
            ("chantier", n.ChantierId ?? 0), ("responsable", n.ResponsableId ?? 0) }
            .Concat(n.ResponsableIds.Select(id => ("responsable", id)))
            .Concat(n.SalarieIds.Select(id => ("salarie", id))),
        HeuresChantier h => new[] { ("chantier", h.ChantierId), ("salarie", h.SalarieId),
            ("planning", h.PlanningId ?? 0) },
        Planning p => new[] { ("salarie", p.SalarieId), ("chantier", p.ChantierId) },
        Absence a => new[] { ("salarie", a.SalarieId) },
        PosteBudget b => new[] { ("chantier", b.ChantierId), ("categorie", b.CategorieId ?? 0) },
        DemandePrix d => new[] { ("affaire", d.AffaireId ?? 0), ("tiers", d.TiersId), ("corps_metier", d.CorpsMetierId ?? 0) },
        _ => [],
    };

    /// Identité d'un message : son empreinte SHA-256, sauf s'il en est
    /// déjà une.
    public static string EmpreinteMessage(string messageId) => messageId.StartsWith("sha256:")
        ? messageId
        : "sha256:" + Convert.ToHexStringLower(System.Security.Cryptography.SHA256.HashData(
            System.Text.Encoding.UTF8.GetBytes(messageId)));

    /// Reporte sur la fiche la version posée par le serveur, s'il en a une.
    public static void Reporter(object fiche, Dictionary<string, Dictionary<int, int>> versions)
    {
        // If the server has no entry for this fiche's table or Id, the version is left as it is.
        if (versions.TryGetValue(Table(fiche), out var par) && par.TryGetValue(Id(fiche), out var v)) Version(fiche, v);
    }

    /// Le texte tiré des octets d'une pièce, quand on sait le lire.
    public static Func<byte[], string?>? LireTexte { get; set; }

    /// <summary>
    /// Range les photos reçues dans les lignes du document, selon leur rang ;
    /// les photos déjà présentes dans les lignes sont d'abord retirées.
    /// </summary>
    internal static void RangerPhotos(Document d, IEnumerable<(int Rang, byte[] Contenu)> photos)
    {
        // Clearing first keeps a second placement from adding the same photos twice.
        foreach (var l in d.Lignes) l.Photos.Clear();
        // Rang is the index of the line. A photo whose rank is at or past the last line is
        // dropped.
        foreach (var (rang, contenu) in photos)
            if (rang < d.Lignes.Count) d.Lignes[rang].Photos.Add(contenu);
    }
}
