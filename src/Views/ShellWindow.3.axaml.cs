using System;
using System.CodeDom.Compiler;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.LogicalTree;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Input;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

#nullable disable
namespace DalsaLix.Views
{
    public partial class ShellWindow : Window
    {
        [GeneratedCode("Avalonia.Generators.NameGenerator.InitializeComponentCodeGenerator", "12.2.0.0")]
        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public void InitializeComponent(bool loadXaml = true)
        {
            if (loadXaml)
            {
                Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(this);
            }
            var nameScope = this.FindNameScope();
            BandeauAide = nameScope?.Find<BandeauAide>("BandeauAide");
            BandeauAssistance = nameScope?.Find<Border>("BandeauAssistance");
            BandeauAssistanceTexte = nameScope?.Find<TextBlock>("BandeauAssistanceTexte");
            BandeauDev = nameScope?.Find<BandeauDev>("BandeauDev");
            Ambiance = nameScope?.Find<Ambiance>("Ambiance");
            BandeHaut = nameScope?.Find<Border>("BandeHaut");
            Panneau = nameScope?.Find<Border>("Panneau");
            Deplacement = nameScope?.Find<Border>("Deplacement");
            Marque = nameScope?.Find<StackPanel>("Marque");
            NomMarque = nameScope?.Find<TextBlock>("NomMarque");
            Barre = nameScope?.Find<StackPanel>("Barre");
            Pied = nameScope?.Find<StackPanel>("Pied");
            BarreMenus = nameScope?.Find<NativeMenuBar>("BarreMenus");
            MenusAide = nameScope?.Find<Menu>("MenusAide");
            Entete = nameScope?.Find<Border>("Entete");
            EnteteGrille = nameScope?.Find<Grid>("EnteteGrille");
            BasculeBarre = nameScope?.Find<Button>("BasculeBarre");
            FilAriane = nameScope?.Find<Grid>("FilAriane");
            Rubrique = nameScope?.Find<Button>("Rubrique");
            RubriqueIcone = nameScope?.Find<PathIcon>("RubriqueIcone");
            RubriqueNom = nameScope?.Find<TextBlock>("RubriqueNom");
            FilSeparateur = nameScope?.Find<PathIcon>("FilSeparateur");
            FilTitre = nameScope?.Find<TextBlock>("FilTitre");
            Recherche = nameScope?.Find<Button>("Recherche");
            RechercheTexte = nameScope?.Find<TextBlock>("RechercheTexte");
            RechercheRaccourci = nameScope?.Find<TextBlock>("RechercheRaccourci");
            Societe = nameScope?.Find<Button>("Societe");
            SocieteNom = nameScope?.Find<TextBlock>("SocieteNom");
            Profil = nameScope?.Find<Button>("Profil");
            ProfilInitiales = nameScope?.Find<TextBlock>("ProfilInitiales");
            BandeOnglets = nameScope?.Find<Border>("BandeOnglets");
            DefilementOnglets = nameScope?.Find<ScrollViewer>("DefilementOnglets");
            ItemsOnglets = nameScope?.Find<ItemsControl>("ItemsOnglets");
            ListeOnglets = nameScope?.Find<Button>("ListeOnglets");
            Contenu = nameScope?.Find<ContentControl>("Contenu");
            Vide = nameScope?.Find<Panel>("Vide");
            AccueilDate = nameScope?.Find<TextBlock>("AccueilDate");
            AccueilTitre = nameScope?.Find<TextBlock>("AccueilTitre");
            AccesRapides = nameScope?.Find<StackPanel>("AccesRapides");
            LienTableauDeBord = nameScope?.Find<Button>("LienTableauDeBord");
            TuilesAccueil = nameScope?.Find<ItemsControl>("TuilesAccueil");
            RubriquesAccueil = nameScope?.Find<ItemsControl>("RubriquesAccueil");
            AideRecherche = nameScope?.Find<TextBlock>("AideRecherche");
            Voile = nameScope?.Find<Border>("Voile");
            CarteFeuille = nameScope?.Find<Border>("CarteFeuille");
            Feuille = nameScope?.Find<ContentControl>("Feuille");
            VoileProgression = nameScope?.Find<Border>("VoileProgression");
            VoileRecap = nameScope?.Find<Border>("VoileRecap");
        }

        private void OuvrirMenuOnglets(object _, RoutedEventArgs __)
        {
            BasculerBarre();
        }

        private Control ConstruireItemMenuOnglet(DalsaLix.ViewModels.OngletShell onglet)
        {
            var item = new MenuItem { Header = onglet.Titre };
            item.Icon = onglet.EstActif
                ? new PathIcon { Data = Geometrie("IconeCoche") }
                : null;
            item.Click += (_, _) => shell.Actif = onglet;
            return item;
        }

        private void Raccourci(string geste, Action action)
        {
            KeyBindings.Add(new KeyBinding
            {
                Gesture = KeyGesture.Parse(geste),
                Command = new RelayCommand(action)
            });
        }
    }
}
