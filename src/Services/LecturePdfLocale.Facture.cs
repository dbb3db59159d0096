using System.Text.RegularExpressions;

namespace DalsaLix.Services;

/// <summary>
/// Analyse locale d'une facture (ou d'un devis, d'une commande) à partir de ses rangées : le
/// tiers qui n'est pas la société, le numéro, les dates, l'objet, les conditions, les lignes du
/// tableau et les totaux.
/// </summary>
public static partial class LecturePdfLocale
{
    // ==================================================================================
    // 3.  FACTURE
    // ==================================================================================

    /// <summary>La ligne unique d'une facture dont seul le montant a été lu.</summary>
    private const string LigneMontantSeul = "Montant de la facture (détail non lu automatiquement)";
    /// <summary>La ligne qui rattrape l'écart entre les lignes lues et le total HT.</summary>
    private const string LigneEcart = "Écart avec le total de la facture (ligne non lue ou remise)";

    /// <summary>Un nombre lu dans une rangée, avec la place qu'il y occupe : ses cellules de
    /// <paramref name="Premiere"/> à <paramref name="Derniere"/>.</summary>
    private record Chiffre(decimal Valeur, bool Monetaire, bool Pourcent, double X, double Fin, int Premiere, int Derniere)
    {
        public double Centre => (X + Fin) / 2;
    }

    /// <summary>Ce qu'un montant représente d'après son libellé.</summary>
    private enum Genre { Aucun, Ht, Tva, Taux, Irpf, Especes, Ttc, TtcFort }

    /// <summary>Un montant libellé : la rangée où il se lit, sa valeur et son genre.</summary>
    private record Etiquete(int Rangee, decimal Valeur, string Libelle, Genre Genre);

    private enum Colonne { Autre, Designation, Quantite, Prix, Remise, Tva, Montant }

    /// <summary>Le tableau des lignes : la rangée de ses titres, la première rangée qui le suit,
    /// et ses colonnes avec leur étendue.</summary>
    private record TableauLignes(int Entete, int Fin, List<(Colonne Genre, double X, double Fin)> Colonnes);

    /// <summary>Les données d'une facture lue sur ses rangées. La société qui lit, si elle est
    /// donnée, est reconnue parmi les tiers imprimés : c'est l'autre qui est retenu.</summary>
    public static DonneesPdf Analyser(List<Rangee> rangees, IdentiteSociete? societe)
    {
        var lignes = rangees.Select(r => r.Texte).ToList();
        var tableau = Tableau(rangees);
        // Les totaux se lisent après le tableau quand il y en a un : une désignation qui contient
        // « base » ou « total » ne compte pas.
        var montants = Etiquetes(rangees).Where(e => tableau == null || e.Rangee >= tableau.Fin).ToList();
        decimal Dernier(params Genre[] genres) =>
            genres.Select(g => montants.LastOrDefault(e => e.Genre == g)).FirstOrDefault(e => e != null)?.Valeur ?? 0;

        var ttc = Dernier(Genre.TtcFort, Genre.Ttc);
        var ht = Dernier(Genre.Ht);
        var irpf = Math.Abs(Dernier(Genre.Irpf));
        var tvas = montants.Where(e => e.Genre == Genre.Tva).ToList();
        // Un total de TVA résume les taux détaillés au-dessus de lui.
        var tva = tvas.LastOrDefault(e => e.Libelle.Contains("total", StringComparison.OrdinalIgnoreCase))?.Valeur
                  ?? tvas.Sum(e => e.Valeur);
        if (ttc == 0 && ht != 0) ttc = ht + tva - irpf;
        if (ht == 0 && ttc != 0 && tva != 0) ht = ttc - tva + irpf;

        var taux = montants.LastOrDefault(e => e.Genre == Genre.Taux && e.Valeur is >= 0 and <= 30)?.Valeur
                   ?? Taux(lignes, ht, tva, ttc, irpf);
        List<LignePdf> lus = tableau == null ? [] : LignesDu(tableau, rangees, taux);
        var somme = lus.Sum(l => l.Quantite * l.PrixUnitaireHT);
        // Des lignes qui font le TTC et non le HT sont des prix TTC (un ticket) : ramenés au HT.
        if (lus.Count > 0 && ht != 0 && ttc != ht && !MontantsEgaux(somme, ht) && MontantsEgaux(somme, ttc + irpf))
            lus = lus.Select(l => l with { PrixUnitaireHT = Math.Round(l.PrixUnitaireHT / (1 + l.TauxTva / 100), 6) }).ToList();
        somme = lus.Sum(l => l.Quantite * l.PrixUnitaireHT);
        if (lus.Count == 0 && (ht != 0 || ttc != 0))
            lus.Add(new(LigneMontantSeul, 1, ht != 0 ? ht : Math.Round((ttc + irpf) / (1 + taux / 100), 2), taux));
        else if (lus.Count > 0 && ht != 0 && !MontantsEgaux(somme, ht))
            lus.Add(new(LigneEcart, 1, ht - somme, taux));

        var especes = Dernier(Genre.Especes);
        return new DonneesPdf
        {
            Tiers = TiersDe(rangees, tableau?.Entete ?? rangees.Count, tableau?.Fin ?? rangees.Count, societe),
            Numero = Numero(rangees),
            Date = DateFacture(rangees),
            Echeance = DateIso(ValeurSuivante(ReLibelleEcheance(), rangees).valeur),
            Objet = Libre(lignes, ReObjet()),
            Conditions = Libre(lignes, ReConditions()),
            Lignes = lus,
            TotalHT = ht,
            TotalTTC = ttc,
            RetenueIrpf = irpf,
            Devise = Devise(rangees.Where(r => Chiffres(r).Any(c => c.Monetaire)).Select(r => r.Texte).ToList()),
            // Les espèces remises au-delà du total reviennent en monnaie : seul le total est réglé.
            Especes = ttc > 0 && especes > ttc ? ttc : Math.Max(especes, 0),
        };
    }

    /// <summary>Vrai pour un PDF qui a l'air d'une pièce à lire : un montant, et un mot de
    /// facture, de devis ou de commande, ou un total. Un bulletin de salaire en est une aussi :
    /// sa lecture le renvoie vers les bulletins. Un PDF illisible n'en est pas une.</summary>
    public static bool SembleFacture(string chemin)
    {
        List<Rangee> rangees;
        try { rangees = Rangees(chemin); }
        catch (Exception e) when (e is InvalidOperationException or IOException) { return false; }
        if (EstBulletin(rangees)) return true;
        return rangees.Any(r => Chiffres(r).Any(c => c.Monetaire))
            && (rangees.Any(r => ReDocumentCommercial().IsMatch(r.Texte))
                || Etiquetes(rangees).Any(e => e.Genre is Genre.Ttc or Genre.TtcFort or Genre.Ht));
    }

    /// <summary>Vrai si le texte nomme déjà ce nom : il le contient, accents, casse et
    /// ponctuation mis à part, ou il en contient chaque mot significatif.</summary>
    public static bool Nomme(string texte, string nom)
    {
        var t = Normaliser(texte);
        var n = Normaliser(nom);
        if (t == "" || n == "") return false;
        if (t.Replace(" ", "").Contains(n.Replace(" ", ""))) return true;
        var mots = t.Split(' ').ToHashSet();
        var significatifs = n.Split(' ').Where(m => m.Length >= 3 && !ReFormeJuridique().IsMatch(m)).ToList();
        return significatifs.Count > 0 && significatifs.All(mots.Contains);
    }

    /// <summary>Majuscules sans accents, ponctuation ramenée à des espaces simples.</summary>
    private static string Normaliser(string? texte) =>
        Regex.Replace(SansAccents(texte ?? "").ToUpperInvariant(), @"[^A-Z0-9]+", " ").Trim();

    // ---------------------------------------------------------------- montants libellés

    /// <summary>Les nombres d'une rangée. Un groupe de milliers écrit à part (« 1 234,56 »), à moins
    /// d'une largeur de caractère du précédent (l'écart d'un texte composé comme d'un calque d'OCR),
    /// et un signe « % » détaché rejoignent leur nombre.</summary>
    private static List<Chiffre> Chiffres(Rangee r)
    {
        var c = r.Cellules;
        var chiffres = new List<Chiffre>();
        for (int i = 0; i < c.Count; i++)
        {
            var texte = c[i].Texte;
            int fin = i;
            while (fin + 1 < c.Count && ReMilliers().IsMatch(texte) && ReGroupe().IsMatch(c[fin + 1].Texte)
                   && c[fin + 1].X - c[fin].Fin < (c[fin + 1].Fin - c[fin + 1].X) / c[fin + 1].Texte.Length)
                texte += " " + c[++fin].Texte;
            if (Nombre(texte) is not { } v) continue;
            var pourcent = texte.EndsWith('%');
            if (!pourcent && fin + 1 < c.Count && c[fin + 1].Texte == "%") { pourcent = true; fin++; }
            // A currency sign in its own cell belongs to the amount, not to the designation.
            else if (fin + 1 < c.Count && c[fin + 1].Texte is "€" or "$" or "£") fin++;
            chiffres.Add(new(v, !pourcent && Montant(texte) != null, pourcent, c[i].X, c[fin].Fin, i, fin));
            i = fin;
        }
        return chiffres;
    }

    /// <summary>Chaque montant du document avec son libellé : le texte qui le précède sur sa
    /// rangée (les pourcentages mis à part), ou, sur une rangée de nombres seuls, les titres de la
    /// rangée au-dessus qui lui sont le plus proches.</summary>
    private static List<Etiquete> Etiquetes(List<Rangee> rangees)
    {
        var etiquetes = new List<Etiquete>();
        List<Chiffre>? precedents = null;
        for (int i = 0; i < rangees.Count; i++)
        {
            var cellules = rangees[i].Cellules;
            var chiffres = Chiffres(rangees[i]);
            var monetaires = chiffres.Where(c => c.Monetaire).ToList();
            var numeriques = chiffres.SelectMany(c => Enumerable.Range(c.Premiere, c.Derniere - c.Premiere + 1)).ToHashSet();
            var sansLettres = Enumerable.Range(0, cellules.Count).Where(k => !numeriques.Contains(k))
                .All(k => !cellules[k].Texte.Any(char.IsLetter));
            // La rangée de titres au-dessus n'a pas de montant, mais des lettres.
            var titres = sansLettres && i > 0 && precedents is { } p && !p.Any(c => c.Monetaire)
                         && rangees[i - 1].Texte.Any(char.IsLetter) ? rangees[i - 1].Cellules : null;
            int debut = 0;
            foreach (var m in monetaires)
            {
                var libelle = string.Join(" ", Enumerable.Range(debut, m.Premiere - debut)
                    .Where(k => !numeriques.Contains(k) && cellules[k].Texte != "%").Select(k => cellules[k].Texte));
                debut = m.Derniere + 1;
                if (!libelle.Any(char.IsLetter) && titres != null)
                    libelle = string.Join(" ", titres.Where(t =>
                        monetaires.MinBy(x => Math.Abs(x.Centre - (t.X + t.Fin) / 2)) == m).Select(t => t.Texte));
                etiquetes.Add(new(i, m.Valeur, libelle, GenreDe(libelle)));
            }
            // Un taux de TVA sous son titre (« % IVA » au-dessus de « 21 ») compte comme un taux.
            if (titres != null)
                foreach (var t in chiffres.Where(c => !c.Monetaire))
                {
                    var libelle = string.Join(" ", titres.Where(x =>
                        chiffres.MinBy(c => Math.Abs(c.Centre - (x.X + x.Fin) / 2)) == t).Select(x => x.Texte));
                    if (GenreDe(libelle) == Genre.Taux) etiquetes.Add(new(i, t.Valeur, libelle, Genre.Taux));
                }
            precedents = chiffres;
        }
        return etiquetes;
    }

    private static Genre GenreDe(string libelle)
    {
        var l = SansAccents(libelle).ToLowerInvariant();
        if (l == "") return Genre.Aucun;
        if (Regex.IsMatch(l, @"\birpf\b|retencion|retenue")) return Genre.Irpf;
        if (Regex.IsMatch(l, @"%|\btipo\b|\btasa\b|\btaux\b")) return Genre.Taux;
        if (Regex.IsMatch(l, @"efectivo|especes|\bcash\b|contado|entregado")) return Genre.Especes;
        if (Regex.IsMatch(l, @"total\s*(?:ttc|t\.t\.c|tvac|factura|fra\b|a\s+pagar|a\s+payer|general|documento?|facture|due|eur\b|euros?\b|€|con\s+iva|iva\s+incl)|importe\s+total|total\s+importe|net\s+a\s+payer|amount\s+due|total\s+amount|liquido|a\s+pagar|iva\s+incl|\bttc\b"))
            return Genre.TtcFort;
        if (Regex.IsMatch(l, @"\bbase|\bht\b|h\.t\b|hors\s+tax|sous[-\s]?total|subtotal|\bneto\b|\bnet\b|sin\s+iva|\bbruto\b|\bsuma\b"))
            return Genre.Ht;
        if (Regex.IsMatch(l, @"\biva\b|i\.v\.a|\btva\b|t\.v\.a|\bvat\b|\bcuota\b|impuesto|\bigic\b")) return Genre.Tva;
        return Regex.IsMatch(l, @"\btotal\b") ? Genre.Ttc : Genre.Aucun;
    }

    /// <summary>Le taux de TVA du document : lu à côté de son libellé, sinon tiré des totaux,
    /// sinon le taux normal du pays que désigne la mention d'IVA (21) ou de TVA (20).</summary>
    private static decimal Taux(List<string> lignes, decimal ht, decimal tva, decimal ttc, decimal irpf)
    {
        if (ValeurLibelle(@"\b(?:I\.?V\.?A|T\.?V\.?A|VAT|IGIC)\b\.?\s*:?", @"\d{1,2}(?:[.,]\d{1,2})?\s?%", lignes) is { } lu
            && Nombre(lu) is { } t and <= 30)
            return t;
        if (ht != 0 && tva != 0) return Usuel(tva / ht * 100);
        if (ht != 0 && ttc != 0) return Usuel((ttc + irpf - ht) / ht * 100);
        return lignes.Any(l => Regex.IsMatch(l, @"\bI\.?V\.?A\b")) ? 21
            : lignes.Any(l => Regex.IsMatch(l, @"\bT\.?V\.?A\b")) ? 20 : 0;
    }

    /// <summary>Un taux calculé se ramène au taux usuel le plus proche (à 0,3 point près).</summary>
    private static decimal Usuel(decimal taux)
    {
        decimal[] usuels = [0, 2.1m, 4, 5, 5.5m, 7, 10, 20, 21];
        var proche = usuels.MinBy(u => Math.Abs(u - taux));
        return Math.Abs(proche - taux) <= 0.3m ? proche : Math.Round(taux, 2);
    }

    // ---------------------------------------------------------------- en-tête

    /// <summary>Le numéro du document : la première valeur qui porte un chiffre après un libellé
    /// de facture, puis de numéro, puis de référence ; ni numéro fiscal, ni date, ni montant.</summary>
    private static string Numero(List<Rangee> rangees)
    {
        foreach (var libelle in new[] { ReLibelleFacture(), ReLibelleNumero(), ReLibelleReference() })
            for (int depuis = 0; ;)
            {
                var (valeur, i) = ValeurSuivante(libelle, rangees, depuis);
                if (i < 0) break;
                var numero = valeur.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                    .Select(m => m.Trim('.', ',', ':', ';', '#', '(', ')'))
                    .FirstOrDefault(m => m.Any(char.IsDigit) && !Nifs(m).Any());
                if (numero != null && DateIso(numero) == "" && Montant(numero) == null) return numero;
                depuis = i + 1;
            }
        return "";
    }

    /// <summary>La date du document : après un libellé de date qui n'est pas celui de
    /// l'échéance, sinon la première date d'une rangée qui ne parle pas d'échéance.</summary>
    private static string DateFacture(List<Rangee> rangees)
    {
        for (int depuis = 0; ;)
        {
            var (valeur, i) = ValeurSuivante(ReLibelleDate(), rangees, depuis);
            if (i < 0) break;
            if (!ReEcheanceDansTexte().IsMatch(valeur) && DateIso(valeur) is { Length: > 0 } date) return date;
            depuis = i + 1;
        }
        return rangees.Where(r => !ReEcheanceDansTexte().IsMatch(r.Texte))
            .Select(r => DateIso(r.Texte)).FirstOrDefault(d => d != "") ?? "";
    }

    /// <summary>La valeur d'une mention « Libellé : valeur » écrite sur sa rangée.</summary>
    private static string Libre(List<string> lignes, Regex libelle) =>
        lignes.Select(l => libelle.Match(l)).FirstOrDefault(m => m.Success && m.Groups[1].Value.Trim() != "")
            ?.Groups[1].Value.Trim() ?? "";

    // ---------------------------------------------------------------- lignes

    private static Colonne ColonneDe(string titre)
    {
        var t = SansAccents(titre).ToLowerInvariant().Trim(':', '.', ' ');
        return t switch
        {
            _ when Regex.IsMatch(t, @"^(?:descripcion|concepto|designation|description|articulo|libelle|detalle|producto|servicio|item|trabajos?|prestation)s?$") => Colonne.Designation,
            _ when Regex.IsMatch(t, @"^(?:cant(?:idad)?|qte|qtes|quantite|uds?|unid(?:ades)?|qty|nb)$") => Colonne.Quantite,
            _ when Regex.IsMatch(t, @"^(?:precio|prix|p\.?u|price|tarifa|pvp|unitario|unitaire|unit)$") => Colonne.Prix,
            _ when Regex.IsMatch(t, @"^(?:dto|desc|descuento|remise|%\s*dto)$") => Colonne.Remise,
            _ when Regex.IsMatch(t, @"^(?:%?\s*iva|%?\s*tva|vat)$") => Colonne.Tva,
            _ when Regex.IsMatch(t, @"^(?:importe|total|montant|amount|subtotal|neto)$") => Colonne.Montant,
            _ => Colonne.Autre,
        };
    }

    /// <summary>Les colonnes d'une rangée de titres ; vide si ce n'en est pas une (au moins deux
    /// genres, dont un prix ou un montant, et une désignation ou une quantité).</summary>
    private static List<(Colonne Genre, double X, double Fin)> Colonnes(Rangee r)
    {
        var colonnes = new List<(Colonne Genre, double X, double Fin)>();
        if (Chiffres(r).Any(c => c.Monetaire)) return colonnes;
        foreach (var c in r.Cellules)
        {
            var genre = ColonneDe(c.Texte);
            // Un mot sans genre, ou du même genre, tout contre le titre précédent le prolonge
            // (« Precio unitario »).
            if (colonnes.Count > 0 && (genre == Colonne.Autre || genre == colonnes[^1].Genre) && c.X - colonnes[^1].Fin < 10)
                colonnes[^1] = colonnes[^1] with { Fin = c.Fin };
            else if (genre != Colonne.Autre) colonnes.Add((genre, c.X, c.Fin));
        }
        var genres = colonnes.Select(c => c.Genre).ToHashSet();
        return genres.Count >= 2 && (genres.Contains(Colonne.Prix) || genres.Contains(Colonne.Montant))
               && (genres.Contains(Colonne.Designation) || genres.Contains(Colonne.Quantite)) ? colonnes : [];
    }

    /// <summary>Le tableau des lignes : sa rangée de titres, et la rangée des totaux qui le clôt.
    /// Sur une page suivante, il reprend après ses titres répétés ; sans eux, il s'arrête.</summary>
    private static TableauLignes? Tableau(List<Rangee> rangees)
    {
        var entete = Enumerable.Range(0, rangees.Count).FirstOrDefault(i => Colonnes(rangees[i]).Count > 0, -1);
        if (entete < 0) return null;
        int fin = entete + 1;
        while (fin < rangees.Count && !ReFinTableau().IsMatch(rangees[fin].Texte)
               && (rangees[fin].Page == rangees[fin - 1].Page || rangees.Skip(fin).TakeWhile(r => r.Page == rangees[fin].Page).Any(r => Colonnes(r).Count > 0)))
            fin++;
        return new(entete, fin, Colonnes(rangees[entete]));
    }

    /// <summary>Les lignes du tableau : chaque nombre va à la colonne numérique la plus proche,
    /// le reste fait la désignation. Une rangée sans prix ni montant prolonge la désignation
    /// précédente. Le prix retenu est celui qui redonne le montant de la ligne (remise comprise).</summary>
    private static List<LignePdf> LignesDu(TableauLignes tableau, List<Rangee> rangees, decimal taux)
    {
        var lignes = new List<LignePdf>();
        int page = rangees[tableau.Entete].Page;
        for (int i = tableau.Entete + 1; i < tableau.Fin; i++)
        {
            var r = rangees[i];
            // Sur une nouvelle page, ce qui précède les titres répétés est l'en-tête de la page.
            if (r.Page != page)
            {
                while (i < tableau.Fin && Colonnes(rangees[i]).Count == 0) i++;
                page = r.Page;
                continue;
            }
            if (Colonnes(r).Count > 0) continue;
            var valeurs = new Dictionary<Colonne, decimal>();
            var pris = new HashSet<int>();
            foreach (var c in Chiffres(r))
            {
                var col = tableau.Colonnes.MinBy(k => Math.Abs((k.X + k.Fin) / 2 - c.Centre));
                if (col.Genre is Colonne.Designation or Colonne.Autre || valeurs.ContainsKey(col.Genre)) continue;
                valeurs[col.Genre] = c.Valeur;
                for (int k = c.Premiere; k <= c.Derniere; k++) pris.Add(k);
            }
            var designation = string.Join(" ", r.Cellules.Where((_, k) => !pris.Contains(k)).Select(c => c.Texte)).Trim();
            var prix = valeurs.GetValueOrDefault(Colonne.Prix, 0);
            var montant = valeurs.GetValueOrDefault(Colonne.Montant, 0);
            if (prix == 0 && montant == 0)
            {
                if (lignes.Count > 0 && designation != "")
                    lignes[^1] = lignes[^1] with { Designation = lignes[^1].Designation + "\n" + designation };
                continue;
            }
            var quantite = valeurs.GetValueOrDefault(Colonne.Quantite, 1);
            if (quantite == 0) quantite = 1;
            var remise = valeurs.GetValueOrDefault(Colonne.Remise, 0);
            if (montant != 0 && (prix == 0 || Math.Abs(quantite * prix * (1 - remise / 100) - montant) > 0.01m))
                prix = Math.Round(montant / quantite, 6);
            else if (remise != 0)
                prix = Math.Round(prix * (1 - remise / 100), 6);
            var tva = valeurs.TryGetValue(Colonne.Tva, out var t) && t is >= 0 and <= 30 ? t : taux;
            lignes.Add(new(designation, quantite, prix, tva));
        }
        return lignes;
    }

    // ---------------------------------------------------------------- tiers

    private partial record LigneBloc
    {
        /// <summary>Une ligne de bloc : « Libellé : valeur » s'en sépare, sinon la valeur est la ligne.</summary>
        public static LigneBloc De(string brut) => ReChamp().Match(brut) is { Success: true } m
            ? new(brut, m.Groups[1].Value.Trim().ToLowerInvariant(), m.Groups[2].Value.Trim())
            : new(brut, "", brut.Trim());
    }

    /// <summary>Le tiers du document : parmi les blocs de l'en-tête (ceux du pied de page à
    /// défaut), celui qui n'est pas la société. Celle qui reçoit la facture laisse le bloc de
    /// l'émetteur ; celle qui l'émet, le bloc du destinataire. Sans numéro fiscal dans son bloc,
    /// le tiers prend le premier du document qui n'est ni celui de la société ni d'un autre bloc.</summary>
    private static TiersPdf TiersDe(List<Rangee> rangees, int entete, int finTableau, IdentiteSociete? societe)
    {
        var blocs = Blocs(rangees, entete, finTableau);
        bool Siens(Bloc b) => societe != null && EstLaSociete(b.Lignes, societe);
        var nommes = blocs.Where(b => !b.Champ && TiersDu(b).Nom is not null).ToList();
        var parties = nommes.Where(b => !b.ApresTableau).ToList() is { Count: > 0 } enTete ? enTete : nommes;
        var siens = parties.Where(Siens).ToList();
        var autres = parties.Except(siens).OrderByDescending(Complet).ToList();
        var choisi = siens.Any(b => b.Destinataire) || siens.Count == 0
            ? autres.FirstOrDefault(b => b.Emetteur) ?? autres.FirstOrDefault(b => !b.Destinataire) ?? autres.FirstOrDefault()
            : autres.FirstOrDefault(b => b.Destinataire) ?? autres.FirstOrDefault();
        var tiers = choisi == null ? new TiersPdf("", "", "", "", "", "", "", "", "") : TiersDu(choisi);
        if (tiers.NumeroFiscal == "")
        {
            var sien = NifCanonique(societe?.NumeroFiscal ?? "");
            var autresBlocs = parties.Where(b => b != choisi).SelectMany(b => b.Lignes).SelectMany(Nifs).ToHashSet();
            var nif = rangees.SelectMany(r => Nifs(r.Texte))
                .FirstOrDefault(n => n != sien && !autresBlocs.Contains(n));
            if (nif != null) tiers = tiers with { NumeroFiscal = nif };
        }
        return tiers;
    }

    /// <summary>Plus un bloc dit de choses sur son tiers, plus il a de chances d'en être un.</summary>
    private static int Complet(Bloc b)
    {
        var t = TiersDu(b);
        return new[] { t.NumeroFiscal, t.CodePostal, t.Email, t.Telephone, t.Adresse }.Count(x => x != "");
    }

    /// <summary>Les blocs de texte de la première page, hors tableau des lignes : une rangée se
    /// coupe aux grands écarts entre mots, et les morceaux alignés à gauche sur des rangées
    /// proches font un bloc. Ceux d'après le tableau ne prolongent pas ceux d'avant.</summary>
    private static List<Bloc> Blocs(List<Rangee> rangees, int entete, int finTableau)
    {
        var blocs = new List<Bloc>();
        var etendues = new Dictionary<Bloc, (double X, double Fin)>();
        for (int i = 0; i < rangees.Count && rangees[i].Page == rangees[0].Page; i++)
        {
            if (i >= entete && i < finTableau) continue;
            var apres = i >= finTableau;
            foreach (var (x, fin, texte) in Morceaux(rangees[i]))
            {
                var bloc = blocs.LastOrDefault(b => b.Derniere < i && i - b.Derniere <= 2 && b.ApresTableau == apres
                    && (Math.Abs(b.X - x) <= 12 || (x < etendues[b].Fin && fin > etendues[b].X && i - b.Derniere == 1)));
                if (bloc == null)
                {
                    bloc = new Bloc(x, i, texte) { ApresTableau = apres };
                    blocs.Add(bloc);
                }
                else
                {
                    bloc.Lignes.Add(texte);
                    bloc.Derniere = i;
                }
                etendues[bloc] = (x, fin);
            }
        }
        foreach (var b in blocs)
        {
            // Un libellé en tête du bloc dit qui il est ; il ne fait pas partie du tiers.
            foreach (var (re, destinataire) in new[] { (ReEtiquetteDestinataire(), true), (ReEtiquetteEmetteur(), false) })
                if (re.Match(b.Lignes[0]) is { Success: true } m)
                {
                    (b.Destinataire, b.Emetteur) = (destinataire, !destinataire);
                    b.Lignes[0] = b.Lignes[0][m.Length..].Trim();
                    if (b.Lignes[0] == "") b.Lignes.RemoveAt(0);
                    break;
                }
            b.Champ = b.Lignes.Count == 0 || b.Lignes.All(l => EstChampHorsNom(l) || !l.Any(char.IsLetter));
        }
        return blocs;
    }

    /// <summary>Les morceaux d'une rangée, coupée là où l'écart entre deux mots dépasse trois
    /// largeurs de caractère (10 points au moins).</summary>
    private static List<(double X, double Fin, string Texte)> Morceaux(Rangee r)
    {
        var morceaux = new List<(double X, double Fin, string Texte)>();
        foreach (var c in r.Cellules)
        {
            if (morceaux.Count > 0)
            {
                var (x, fin, texte) = morceaux[^1];
                var largeur = (fin - x) / Math.Max(texte.Length, 1);
                if (c.X - fin <= Math.Max(10, 3 * largeur))
                {
                    morceaux[^1] = (x, c.Fin, texte + " " + c.Texte);
                    continue;
                }
            }
            morceaux.Add((c.X, c.Fin, c.Texte));
        }
        return morceaux;
    }

    /// <summary>Les lignes portent le numéro fiscal de la société, ou l'un de ses noms.</summary>
    private static bool EstLaSociete(List<string> lignes, IdentiteSociete societe)
    {
        var nif = NifCanonique(societe.NumeroFiscal);
        if (nif.Length >= 7 && lignes.SelectMany(Nifs).Contains(nif)) return true;
        var texte = Normaliser(string.Join(" ", lignes)).Replace(" ", "");
        return societe.AutresNoms.Split(',').Append(societe.Nom)
            .Select(n => Normaliser(n).Replace(" ", "")).Any(n => n.Length >= 4 && texte.Contains(n));
    }

    /// <summary>Les numéros fiscaux d'un texte, sous leur forme canonique.</summary>
    private static IEnumerable<string> Nifs(string texte) =>
        ReNif().Matches(texte).Select(m => m.Groups[1].Value)
            .Concat(ReNifSeul().Matches(texte).Select(m => m.Value))
            .Select(NifCanonique).Where(n => n.Length >= 7 && n.Any(char.IsDigit)).Distinct();

    /// <summary>La forme canonique d'un numéro fiscal, sans le préfixe ES d'un numéro
    /// intracommunautaire espagnol.</summary>
    private static string NifCanonique(string nif)
    {
        var c = Canonique(nif);
        return c.Length == 11 && c.StartsWith("ES") ? c[2..] : c;
    }

    /// <summary>Le tiers qu'un bloc décrit. Son nom est la première ligne qui n'est ni un champ,
    /// ni une coordonnée, ni une adresse ; il va à la société s'il porte une forme juridique.
    /// Nom null : le bloc ne nomme personne.</summary>
    private static TiersPdf TiersDu(Bloc b)
    {
        string nif = "", email = "", telephone = "", cp = "", ville = "", pays = "";
        string? nom = null;
        var adresse = new List<string>();
        foreach (var l in b.Lignes.Select(LigneBloc.De))
        {
            if (nif == "" && Nifs(l.Brut).FirstOrDefault() is { } n)
                nif = (ReNif().Match(l.Brut) is { Success: true } lu ? lu.Groups[1].Value : ReNifSeul().Match(l.Brut).Value).Trim();
            if (email == "" && ReEmail().Match(l.Brut) is { Success: true } e) email = e.Value;
            if (telephone == "" && !ReIban().IsMatch(l.Brut) && !ReNif().IsMatch(l.Brut) && ReTelephone().Match(l.Brut) is { Success: true } t)
                telephone = (t.Groups[1].Success ? t.Groups[1] : t.Groups[2]).Value.Trim();
            if (RePays().IsMatch(l.Valeur)) { pays = l.Valeur.Trim().TrimEnd('.'); continue; }
            if (LigneHorsNom(l) || ReIban().IsMatch(l.Brut)) continue;
            if (cp == "" && ReCodePostal().Match(l.Valeur) is { Success: true } c)
            {
                (cp, ville) = (c.Groups[1].Value, c.Groups[2].Value.Trim().TrimEnd(',', '-').Trim());
                if (l.Valeur[..c.Index].Trim(' ', ',', '-') is { Length: > 0 } rue) adresse.Add(rue);
                continue;
            }
            if (EstChampHorsNom(l.Brut)) continue;
            if (nom == null && !ReRue().IsMatch(l.Valeur) && l.Valeur.Count(char.IsLetter) >= 2
                && !ReDocumentCommercial().IsMatch(l.Valeur))
                nom = l.Valeur.Trim();
            else if (nom != null) adresse.Add(l.Valeur.Trim());
        }
        var societe = nom != null && ReFormeJuridiqueFinale().IsMatch(nom);
        return new TiersPdf(societe ? "" : nom, societe ? nom : "", nif, string.Join(", ", adresse), cp, ville, pays, email, telephone);
    }

    // ---------------------------------------------------------------- expressions

    [GeneratedRegex(@"^(?:facturas?|factures?|invoice|fra\.?|abono|avoir)(?![\p{L}])(?:\s*n[º°o]\.?)?\s*[:#]?", RegexOptions.IgnoreCase)]
    private static partial Regex ReLibelleFacture();
    [GeneratedRegex(@"^(?:n[º°o]|n[úu]m(?:ero|\.)?|num[ée]ro|number|no\.)(?![\p{L}])\s*[:#]?", RegexOptions.IgnoreCase)]
    private static partial Regex ReLibelleNumero();
    [GeneratedRegex(@"^(?:ref(?:erencia|\.)?|r[ée]f[ée]rence|albar[aá]n|presupuesto|devis|pedido|commande|ticket|quote)(?![\p{L}])\s*[:#]?", RegexOptions.IgnoreCase)]
    private static partial Regex ReLibelleReference();
    [GeneratedRegex(@"^(?:fecha|date|fec\.)(?![\p{L}])\s*:?", RegexOptions.IgnoreCase)]
    private static partial Regex ReLibelleDate();
    [GeneratedRegex(@"^(?:vencimientos?|vto\.?|venc\.?|[ée]ch[ée]ance|due)(?![\p{L}])\s*:?", RegexOptions.IgnoreCase)]
    private static partial Regex ReLibelleEcheance();
    [GeneratedRegex(@"venc|vto\b|[ée]ch[ée]ance|due\b|antig[üu]edad|l[ií]mite", RegexOptions.IgnoreCase)]
    private static partial Regex ReEcheanceDansTexte();
    [GeneratedRegex(@"^\s*(?:objeto|objet|asunto|obra|chantier|subject|proyecto|projet)\s*:\s*(.*)$", RegexOptions.IgnoreCase)]
    private static partial Regex ReObjet();
    [GeneratedRegex(@"^\s*(?:forma\s+de\s+pago|condiciones(?:\s+de\s+pago)?|conditions\s+de\s+(?:paiement|r[èe]glement)|mode\s+de\s+(?:paiement|r[èe]glement)|payment\s+terms|m[ée]todo\s+de\s+pago)\s*:?\s*(.*)$", RegexOptions.IgnoreCase)]
    private static partial Regex ReConditions();
    [GeneratedRegex(@"\b(?:facturas?|factures?|invoice|fra\.|tickets?|recibo|re[çc]u|receipt|abono|avoir|albar[aá]n|presupuesto|devis|quote|pedido|commande|order|proforma|nota\s+de\s+cargo)\b", RegexOptions.IgnoreCase)]
    private static partial Regex ReDocumentCommercial();
    [GeneratedRegex(@"^\s*(?:base\s+imponible|bases?\b|total|subtotal|sub-total|sous[-\s]?total|suma\b|importe\s+total|forma\s+de\s+pago|observaciones|vencimiento|iban\b|net\s+[àa]\s+payer|montant\s+ht)", RegexOptions.IgnoreCase)]
    private static partial Regex ReFinTableau();
    [GeneratedRegex(@"^\s*(?:datos\s+(?:del\s+)?cliente|clientes?|client|destinatario|destinataire|facturar\s+a|factur[ée]\s+[àa]|adresse\s+de\s+facturation|bill\s+to|sold\s+to|customer)\b\s*:?\s*", RegexOptions.IgnoreCase)]
    private static partial Regex ReEtiquetteDestinataire();
    [GeneratedRegex(@"^\s*(?:datos\s+(?:del\s+)?(?:proveedor|emisor)|proveedor|emisor|[ée]metteur|fournisseur|vendedor|supplier|from)\b\s*:?\s*", RegexOptions.IgnoreCase)]
    private static partial Regex ReEtiquetteEmetteur();
    /// <summary>Un code postal à cinq chiffres (éventuellement « E-28001 », « F-75001 ») suivi de
    /// la ville : le code est le groupe 1, la ville le groupe 2 (sans la province entre parenthèses).</summary>
    [GeneratedRegex(@"(?<![\w])(?:[A-Z]{1,2}-)?(\d{5})\s*,?\s+(\p{L}[\p{L}\p{M}\s'’.-]*?)\s*(?:\([^)]*\))?\s*$")]
    private static partial Regex ReCodePostal();
    [GeneratedRegex(@"^\s*(?:c/|c\.|calle|avda?\.?|avenida|plaza|pza\.?|paseo|p[º°]|camino|carretera|ctra\.?|ronda|traves[ií]a|pol[ií]gono|pol\.|urb\.?|urbanizaci[oó]n|rue|avenue|bd\.?|boulevard|chemin|route|all[ée]e|impasse|place|quai|lieu-dit|zone|za\b|zi\b|\d)", RegexOptions.IgnoreCase)]
    private static partial Regex ReRue();
    [GeneratedRegex(@"\bIBAN\b|\b[A-Z]{2}\d{2}(?:\s?[\dA-Z]{4}){3,7}\b")]
    private static partial Regex ReIban();
    [GeneratedRegex(@"^(?:S\.?L\.?U?\.?|S\.?A\.?U?\.?|S\.?C\.?P?\.?|S\.?L\.?L\.?|C\.?B\.?|SARL|SAS|SASU|EURL|SCI|SNC|LTD|GMBH|INC|COOP)$", RegexOptions.IgnoreCase)]
    private static partial Regex ReFormeJuridique();
    [GeneratedRegex(@"(?:\b|\s)(?:S\.?\s?L\.?(?:\s?U\.?)?|S\.?\s?A\.?(?:\s?U\.?)?|S\.?\s?C\.?(?:\s?P\.?)?|S\.?L\.?L\.?|C\.?\s?B\.?|SARL|SAS|SASU|EURL|SCI|SNC|Ltd\.?|GmbH|Inc\.?|Coop\.?)\s*$", RegexOptions.IgnoreCase)]
    private static partial Regex ReFormeJuridiqueFinale();
    [GeneratedRegex(@"^[-(]?\d{1,3}(?: \d{3})*$")] private static partial Regex ReMilliers();
    [GeneratedRegex(@"^\d{3}(?:[.,]\d+)?-?$")] private static partial Regex ReGroupe();
}
