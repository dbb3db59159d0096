/*
 * Two ways to open WhatsApp: the application or the web.
 */
namespace DalsaLix.Services;

public enum OuvertureWhatsapp { Application, Web }
