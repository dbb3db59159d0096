/*
 * Exposes an async add command that takes a string, and an open command.
 */
using CommunityToolkit.Mvvm.Input;

namespace DalsaLix.ViewModels;

public interface IAccepteLesPdf
{
    IAsyncRelayCommand<string> AjouterPdfCommand { get; }
    IRelayCommand OuvrirPdfCommand { get; }
}
