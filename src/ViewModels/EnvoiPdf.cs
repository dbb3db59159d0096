using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DalsaLix.Models;
using DalsaLix.Services;

namespace DalsaLix.ViewModels
{
	/// <summary>L'envoi d'un document par courriel ou par WhatsApp : WhatsApp reçoit le fichier collé dans la conversation, le courriel part par le serveur SMTP de la société.</summary>
	public static class EnvoiPdf
	{
		/// <summary>Il faut un serveur SMTP avec un identifiant, sinon l'envoi SMTP serait refusé après coup : autant le dire dès maintenant.</summary>
		public static async Task<bool> SmtpPret()
		{
			var s = Donnees.Societe;
			// Both the server and the login are required; whitespace alone counts as missing.
			if (!string.IsNullOrWhiteSpace(s.SmtpServeur) && !string.IsNullOrWhiteSpace(s.SmtpIdentifiant))
				return true;
			await Fenetres.Informer(T.Soc_SmtpManque);
			return false;
		}

		/// <summary>Le signataire (celui que l'utilisateur a choisi dans les réglages), pourvu qu'il ait une adresse de courriel.</summary>
		public static Responsable? Moi => ReglagesCrm.MoiId is { } id ? Donnees.Responsable(id) is { Email.Length: > 0 } r ? r : null : null;

		/// <summary>Envoie le PDF par courriel ; renvoie les destinataires effectivement atteints, ou `null` si l'utilisateur a renoncé ou si l'envoi a échoué.</summary>
		public static async Task<List<string>?> ParEmail(EnvoiPdfViewModel vm, byte[] pdf)
		{
			// Cancelling the dialog returns null before any address check or send.
			if (!await Fenetres.EnvoyerEmail(vm)) return null;
			var destinataires = vm.Destinataires;
			// An empty or unparsable "À" field stops here, so the server is never called with no
			// recipient.
			if (destinataires is not { Count: > 0 }) { await Fenetres.Informer(T.Env_SansDestinataire); return null; }
			var societe = Donnees.Societe;
			// Task.Run keeps the blocking send off the UI thread; an inner exception's message is
			// shown first when present.
			try { await Task.Run(() => CourrielServeur.Envoyer(societe.Id, vm.Expediteur, destinataires, vm.Objet, vm.Corps, [new PieceJointe(vm.NomPiece, pdf)], societe.Logo)); }
			catch (Exception e) { await Fenetres.Informer(Langues.F(T.Env_Echec, e.InnerException?.Message ?? e.Message)); return null; }
			return destinataires;
		}

		/// <summary>Ouvre WhatsApp avec un message prérempli, le fichier copié dans le presse-papier pour le joindre d'un Cmd+V, puis demande à l'utilisateur s'il a bien envoyé le message et renvoie sa réponse.</summary>
		public static async Task<bool> ParWhatsapp(string numero, string message, string source, string nomPiece)
		{
			var appli = await Fenetres.OuvertureWhatsapp(false);
			if (appli is not { } a) return false;
			// The copy is a temporary file, deleted in finally whatever the outcome.
			var copie = Whatsapp.CopierPourWhatsapp(source, nomPiece, null);
			try
			{
				// AppleScript sait copier un fichier comme le ferait le Finder d'un Cmd+C : collé dans WhatsApp, il part comme pièce jointe.
				var script = $"set the clipboard to (POSIX file \"{copie.Replace("\\", "\\\\").Replace("\"", "\\\"")}\")";
				var copier = new ProcessStartInfo("osascript"); copier.ArgumentList.Add("-e"); copier.ArgumentList.Add(script);
				// The clipboard must hold the file before WhatsApp opens, so the script is awaited
				// first; osascript exists only on macOS, elsewhere the link opens without the copy.
				if (OperatingSystem.IsMacOS()) Process.Start(copier)?.WaitForExit();
				Plateforme.OuvrirUrl(Whatsapp.Lien(numero, message, a));
				// Nothing confirms delivery, so the user's answer is the only result.
				return await Fenetres.Confirmer(Plateforme.AvecCmd(T.Wa_AsTuEnvoye), T.Wa_Envoye);
			}
			finally { try { File.Delete(copie); } catch (IOException) { } catch (UnauthorizedAccessException) { } }
		}
	}
}
