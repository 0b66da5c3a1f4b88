/*
 * Holds app-wide support, terms and sharing strings. The share message and email body are static
 * fields that can be changed, not constants, and the store link is built once by appending the
 * running app's identifier.
 */
using UnityEngine;

public class ConstantData {
    public const string SupportEmail = "support@puzzles.example";
    public const string TermsUrl = "https://puzzles.example/terms.php";
    public const string ShareSubject = "Jigsaw Collection";
    public static string FacebookShareMessage = "Create your own jigsaw puzzles collection. Find thousands of beautiful pictures and positive emotions in the game Jigsaw Collection! ";
    public static string EmailBody = "Create your own jigsaw puzzles collection. Find thousands of beautiful pictures and positive emotions in the game Jigsaw Collection! ";
    public static readonly string StoreLinkToApp = "https://play.google.com/store/apps/details?id=" + Application.identifier;
}
