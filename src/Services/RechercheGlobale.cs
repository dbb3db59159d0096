using DalsaLix.Models;
using DalsaLix.ViewModels;

namespace DalsaLix.Services;

/// <summary>
/// La recherche globale dans les données : chaque genre de fiche a ses champs, ses
/// dates et ses montants, et chaque mot cherché doit se retrouver dans l'un d'eux.
/// </summary>
public static class RechercheGlobale
{
    public static bool Correspond( string texte, DateTime? date, IEnumerable<decimal> nombres,
        params string[] champs )
    {
        // Cent euros = cent euros, sens à part : un montant se retrouve qu'il soit
        // cherché positif ou négatif.
        var valeurs = nombres.Select( Math.Abs ).ToList();
        // Same matching rule as in Chercher, for callers that test a single record.
        var tous = champs.Append( Dates( date ) ).ToArray();
        return texte.Split( ' ', StringSplitOptions.RemoveEmptyEntries ).All( m =>
            ListesViewModel.Correspond( m, tous )
         || Montant( m ) is { } a && valeurs.Contains( a ) );
    }

    /// <summary>Le nombre de résultats gardés par groupe.</summary>
    public const int ParGroupe = 200;

    /// <summary>La recherche globale : chaque mot, texte, date ou montant, contre les
    /// fiches des modules ouverts.</summary>
    public static List<ResultatRecherche> Chercher( string texte )
    {
        var mots = texte.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
        // A blank or space-only search returns no results rather than every record, since All over
        // zero words would be true for all of them.
        if( mots.Length == 0 ) return [];
        // Amounts are parsed once per search rather than once per record and field; montants[i]
        // lines up with mots[i].
        var montants = mots.Select( Montant ).ToArray();
        var resultats = new List<ResultatRecherche>();

        bool Correspond( DateTime? date, IEnumerable<decimal> nombres, params string[] champs )
        {
            // Record amounts are compared as absolute values, like the searched amounts, so a
            // debit of -100 matches "100".
            var valeurs = nombres.Select( Math.Abs ).ToList();
            // The date's formatted forms are appended as one more field, so "03/2024" or a month
            // name matches like ordinary text; an empty date adds an empty field.
            var tous = champs.Append( Dates( date ) ).ToArray();
            // Every word must match, either as text in one of the fields or as an amount equal to
            // one of the values; Select then All keeps the index so each word is paired with its
            // precomputed amount.
            return mots.Select( ( m, i ) => ListesViewModel.Correspond( m, tous )
                || montants[i] is { } a && valeurs.Contains( a ) ).All( x => x );
        }

        // Un groupe de résultats. On classe et on coupe PAR groupe, pas sur la liste
        // entière : triée comme un tout, un lot de pièces récentes prendrait toutes
        // les places et ne laisserait rien aux autres groupes.
        void Groupe( string groupe, int ordre, bool ouvert, IEnumerable<ResultatRecherche> trouves )
        {
            // A closed module contributes nothing, so its records never appear even when they
            // would match.
            if( !ouvert ) return;
            // Sorting and the cut to ParGroupe happen before Groupe and Ordre are stamped; results
            // without a date sort after dated ones in descending order.
            resultats.AddRange( trouves
                .OrderByDescending( r => r.Date ).ThenBy( r => r.Titre )
                .Take( ParGroupe )
                .Select( r => r with { Groupe = groupe, Ordre = ordre } ) );
        }

        // Fournisseurs d'abord, puis contacts.
        foreach( var( fournisseur, groupe, ordre, ouvert ) in new[]
        {
            ( true,  T.Rch_Fournisseurs, 0, Modules.Ouvert( Module.Fournisseurs ) ),
            ( false, T.Contact_Pluriel,  1, Modules.ContactsVisibles )
        } )
        {

            // Suppliers only in the first pass; the contacts pass takes every third party,
            // suppliers included.
            Groupe( groupe, ordre, ouvert, Donnees.TousLesTiers
                .Where( t => ( !fournisseur || t.Fournisseur ) && Correspond( null, [],
                    t.Nom, t.Societe, t.NumeroFiscal, t.Email, t.Telephone, t.Adresse, t.CodePostal, t.Ville, t.Iban, t.Notes ) )
                .Select( t => Res( t.ToString() ?? "", string.Join( " · ",
                    new[] { t.Ville, t.Email, t.Telephone }.Where( x => x != "" ) ), null, null, t ) ) );


        }

        Groupe( T.Aff_Pluriel, 2, Modules.Ouvert( Module.Crm ), Donnees.Affaires
            .Where( a => Correspond( a.DateCreation, a.MontantHT is { } m ? [m] : [],
                a.Numero, a.Intitule, a.NomContact, a.Adresse, a.Ville, a.Notes ) )
            .Select( a => Res( a.Libelle, string.Join( " · ", new[] { a.EtapeTexte, a.Ville }
                .Where( x => x != "" ) ), a.DateCreation, a.MontantHT, a ) ) );

        Groupe( T.Rch_Chantiers, 3, Modules.Ouvert( Module.Chantiers ), Donnees.Chantiers
            .Where( c => Correspond( c.DateOuverture, c.PrixVentePrevu is { } p ? [p] : [],
                c.Nom, c.NomClient, c.Adresse, c.Ville, c.Notes ) )
            .Select( c => Res( c.Nom, c.NomClient, c.DateOuverture, c.PrixVentePrevu, c ) ) );

        // Devis, puis factures clients et fournisseurs — chacun un groupe.
        foreach( var( type, sens, groupe, ordre, module ) in new[]
        {
            ( TypeDocument.Devis,   null,            T.Rch_Devis,             4, Module.Clients ),
            ( TypeDocument.Facture, (Sens?)Sens.Client,      T.Rch_FacturesClients,   5, Module.Clients ),
            ( TypeDocument.Facture, (Sens?)Sens.Fournisseur, T.Rch_FacturesFournisseurs, 6, Module.Fournisseurs )
        } )
        {
            // A null direction, used for quotes, keeps documents of either direction.
            Groupe( groupe, ordre, Modules.Ouvert( module ), Donnees.Documents
                .Where( d => d.Type == type && ( sens is not { } s || d.Sens == s )
                    && Correspond( d.Date, [d.TotalTTC], d.Numero, d.NumerosGestorTexte, NomTiers( d.TiersId ),
                        d.Objet, d.Notes, Noms( d.PiecesJointes ),
                        string.Join( " ", d.Lignes.Select( l => l.Designation ) ) ) )
                .Select( d => Res( d.Numero, string.Join( " · ", new[]
                    { NomTiers( d.TiersId ), d.NumerosGestorTexte, d.Objet }.Where( x => x != "" ) ),
                    d.Date, d.TotalTTC, d ) ) );
        }

        Groupe( T.Rch_Commandes, 7, Modules.Ouvert( Module.Fournisseurs ), Donnees.Commandes
            .Where( c => Correspond( c.Date, [c.TotalTTC], c.Numero, c.NomTiers, c.Designation,
                c.NomChantier, c.Notes, Noms( c.PiecesJointes ) ) )
            .Select( c => Res( c.Numero, string.Join( " · ", new[]
                { c.NomTiers, c.Designation }.Where( x => x != "" ) ), c.Date, c.TotalTTC, c ) ) );

        Groupe( T.Rch_Releves, 8, Modules.Ouvert( Module.Banque ), Donnees.Mouvements
            .Where( m => Correspond( m.Date, [m.Montant], m.Libelle, m.Reference, m.ReferenceGestor, m.Compte ) )
            .Select( m => Res( m.Libelle, string.Join( " · ",
                new[] { m.ReferenceGestor, m.Reference }.Where( x => x != "" ) ), m.Date, m.Montant, m ) ) );

        // The group is shown if any of the three modules is open, but each payment is then
        // filtered on its own module.
        Groupe( T.Rch_Reglements, 9, Modules.Ouvert( Module.Clients ) || Modules.Ouvert( Module.Fournisseurs ) || Modules.Ouvert( Module.Salaries ), Donnees.Reglements
            .Where( r => ModuleOuvert( r )
                && Correspond( r.Date, [r.Montant], r.Reference, r.Notes,
                    NomTiers( r.TiersId ),
                    NomSalarie( r.SalarieId ),
                    Langues.Affichage( r.Mode ), Noms( r.PiecesJointes ) ) )
            .Select( r => Res( NomTiers( r.TiersId ) is { Length: > 0 } n ? n
                    : NomSalarie( r.SalarieId ),
                string.Join( " · ", new[] { Langues.Affichage( r.Mode ), r.Reference }
                    .Where( x => x != "" ) ), r.Date, r.Montant, r ) ) );

        // Employees match by text only; the hire date is shown but not searched.
        Groupe( T.Rch_Salaries, 10, Modules.Ouvert( Module.Salaries ), Donnees.Salaries
            .Where( s => Correspond( null, [], s.Nom, s.NumeroFiscal, s.NumeroSecuriteSociale,
                s.Poste, s.Email, s.Telephone, s.Adresse, s.Ville, s.Iban, s.Notes, Noms( s.PiecesJointes ) ) )
            .Select( s => Res( s.ToString() ?? "", s.Poste, s.DateEntree, null, s ) ) );

        Groupe( T.Rch_Bulletins, 11, Modules.Ouvert( Module.Salaries ), Donnees.Bulletins
            .Where( b => Correspond( b.Periode, [b.NetAPayer, b.Brut],
                b.NomSalarie, b.LibellePeriode, b.NumeroGestor, b.Notes, Noms( b.PiecesJointes ) ) )
            .Select( b => Res( b.NomSalarie, string.Join( " · ", new[]
                { b.LibellePeriode, b.NumeroGestor ?? "" }.Where( x => x != "" ) ),
                b.Periode, b.NetAPayer, b ) ) );

        Groupe( T.Rch_CompteCourant, 12, Modules.Ouvert( Module.Banque ), Donnees.ComptesCourants
            .Where( l => Correspond( l.Date, [l.Montant], l.Libelle, l.Contrepartie,
                l.NumeroGestor, l.Notes, Noms( l.PiecesJointes ) ) )
            .Select( l => Res( l.Libelle, string.Join( " · ", new[]
                { l.Contrepartie, l.NumeroGestor ?? "" }.Where( x => x != "" ) ),
                l.Date, l.Montant, l ) ) );

        Groupe( T.Rch_Impots, 13, Modules.Ouvert( Module.Banque ), Donnees.Impots
            .Where( i => Correspond( i.Date, [i.Montant],
                i.Nom, i.Organisme, i.Libelle, i.NumeroGestor, i.Notes, Noms( i.PiecesJointes ) ) )
            .Select( i => Res( i.Nom is { Length: > 0 } n ? n : i.Libelle, string.Join( " · ",
                new[] { i.Organisme, i.NumeroGestor ?? "" }.Where( x => x != "" ) ),
                i.Date, i.Montant, i ) ) );

        return resultats;

        // Les pièces jointes se cherchent par leur nom d'origine et leur désignation.
        static string Noms( IEnumerable<PdfJoint> pieces ) =>
            string.Join( " ", pieces.Select( p => Donnees.NomOrigine( p.Nom ) + " " + p.Designation ) );

        // A payment tied to an employee follows the Employees module; one whose third party is a
        // supplier follows the Suppliers module; any other, including one with no third party,
        // follows the Customers module.
        static bool ModuleOuvert( Reglement r ) =>
            Modules.Ouvert( r.SalarieId is not null ? Module.Salaries
                : Donnees.Tiers( r.TiersId )?.Fournisseur ?? false ? Module.Fournisseurs : Module.Clients );

        static string NomTiers( int? id ) =>
            id is { } i ? Donnees.Tiers( i )?.ToString() ?? "" : "";

        static string NomSalarie( int? id ) =>
            id is { } i ? Donnees.Salarie( i )?.ToString() ?? "" : "";

        // Groupe and Ordre are left empty here and filled in by Groupe after sorting.
        static ResultatRecherche Res( string titre, string detail, DateTime? date, decimal? montant, object fiche ) =>
            new( "", 0, titre, detail, date, montant, fiche );
    }

    // Une date se cherche au jour ou au mois, en formes françaises et ISO, et par
    // le nom du mois dans la langue de l'interface.
    private static string Dates( DateTime? date ) => date is { } d
        ? string.Join( " ", new[] { "dd/MM/yyyy", "yyyy/MM/dd", "yyyy-MM-dd",
              "MM/yyyy", "yyyy/MM", "yyyy-MM" }.Select( f =>
                  d.ToString( f, System.Globalization.CultureInfo.InvariantCulture ) ) )
          + " " + d.ToString( "MMMM yyyy", System.Globalization.CultureInfo.CurrentUICulture )
        : "";

    // Le montant d'un mot fait de chiffres, de signes et de séparateurs. Sans signe :
    // un montant se retrouve dans les deux sens.
    private static decimal? Montant( string mot )
    {
        // A word becomes an amount only if it holds at least one digit and nothing but digits,
        // signs, commas and points, so "12/03/2024" or "A12" stay text. The absolute value is
        // returned so that "-100" and "100" match the same entries.
        if( mot.Any( char.IsDigit )
         && mot.All( c => char.IsDigit( c ) || c is '+' or '-' or ',' or '.' )
         && Calculs.LireMontant( mot ) is { } montant ) return Math.Abs( montant );
        return null;
    }
}
