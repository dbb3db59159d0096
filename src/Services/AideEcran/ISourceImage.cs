/*
 * Contract that returns one captured image as width, height and raw bytes.
 */
namespace DalsaLix.Services.AideEcran;

public interface ISourceImage
{
    (int largeur, int hauteur, byte[] octets) Capturer();
}
