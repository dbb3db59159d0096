using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels
{
	public partial class EnvoiPdfViewModel : ObservableObject
	{
		public EnvoiPdfViewModel(Document document, string piece, Responsable expediteur, string emailClient, string langue)
		{
			var type = Langues.Texte(document.Type == TypeDocument.Facture ? nameof(T.Type_Facture) : nameof(T.Type_Devis), langue);
			Titre = Langues.F(T.Env_Titre, document.Numero);
			// Produces "Nom <adresse>", the usual display-name form for the From header.
			Expediteur = expediteur.Nom + " <" + expediteur.Email + ">";
			NomPiece = Donnees.NomOrigine(piece);
			A = emailClient;
			// Société expéditrice dans l'objet : c'est souvent ce qu'on cherche dans une boîte de réception chargée.
			Objet = $"{type} {document.Numero} — {Donnees.Societe.Nom}";
			// Placeholders take {0} number, {1} sender signature, {2} company name, in the
			// document's language.
			Corps = string.Format(Langues.Texte(document.Type == TypeDocument.Facture ? nameof(T.Env_CorpsFacture) : nameof(T.Env_CorpsDevis), langue),
				document.Numero, expediteur.SignatureEmail, Donnees.Societe.Nom);
		}

		/// <summary>Texte arbitraire (facture groupée), sans objet de base de données derrière.</summary>
		public EnvoiPdfViewModel(string titre, string nomPiece, Responsable expediteur, string a, string objet, string corps)
		{
			Titre = Langues.F(T.Env_Titre, titre);
			NomPiece = nomPiece;
			A = a;
			Expediteur = expediteur.Nom + " <" + expediteur.Email + ">";
			Objet = objet;
			Corps = corps;
		}

		public string Titre { get; }
		public string Expediteur { get; }
		public string NomPiece { get; }
		/// <summary>
		/// A is never null here, since both constructors assign it before Destinataires splits it.
		/// </summary>
		[ObservableProperty] private string _a, _objet, _corps;

		/// <summary>Adresses du champ « À », séparées par des virgules ou des points-virgules.</summary>
		public List<string>? Destinataires => Courriel.Adresses(A.Split(',', ';'));
	}
}
