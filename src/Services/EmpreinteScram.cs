/*
 * Builds a PostgreSQL SCRAM-SHA-256 password verifier: a random 16-byte salt, a PBKDF2-SHA256
 * salted password, then the stored key and server key, joined in the format Postgres stores.
 */
using System.Security.Cryptography;
using System.Text;

namespace DalsaLix.Services;

public static class EmpreinteScram
{
    // format SCRAM-SHA-256 attendu par Postgres
    public static string Calculer(string motDePasse, int iterations = 4096)
    {
        var sel = RandomNumberGenerator.GetBytes(16);
        var salée = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(motDePasse), sel, iterations,
            HashAlgorithmName.SHA256, 32);
        // SCRAM keeps only the hash of the client key, so the stored value cannot itself be used
        // to sign in.
        var cléClient = SHA256.HashData(HMACSHA256.HashData(salée, Encoding.UTF8.GetBytes("Client Key")));
        var cléServeur = HMACSHA256.HashData(salée, Encoding.UTF8.GetBytes("Server Key"));
        return $"SCRAM-SHA-256${iterations}:{Convert.ToBase64String(sel)}${Convert.ToBase64String(cléClient)}:{Convert.ToBase64String(cléServeur)}";
    }
}
