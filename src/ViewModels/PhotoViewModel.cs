using DalsaLix.Models;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DalsaLix.ViewModels;

/// <summary>Une photo en grand, avec son annotation</summary>
public partial class PhotoViewModel : ObservableObject
{
    /// <param name="photo">Photo de la grille : l'annotation écrite ici y revient après enregistrement</param>
    /// <param name="image">Image à afficher en grand</param>
    public PhotoViewModel(Photo photo, byte[]? image, bool lectureSeule)
    {
        Photo = photo;
        Image = image;
        LectureSeule = lectureSeule;
        // The field is copied, not bound: edits stay here until the panel saves them and writes
        // them back to the photo.
        annotation = Photo.Annotation;
    }

    public Photo Photo { get; }
    public byte[]? Image { get; }
    public bool LectureSeule { get; }

    /// <summary>
    /// The provenance is added only for a photo taken from another file.
    /// </summary>
    public string Legende => Photo.Provenance == "" ? Photo.PriseLe.ToString("d") : $"{Photo.PriseLe:d} · {Photo.Provenance}";

    /// <summary>Texte ajouté à la photo</summary>
    [ObservableProperty]
    private string annotation;
}
