/*
 * Build constants; BannerRouter puts identifier into its server address and posts version with
 * every event request.
 */
using UnityEngine;
using System.Security.Cryptography;
using Mimenia.SDK.Tools;

public static class CurrentBundle
{
    public static readonly string version = "1.85";
    public static readonly string identifier = "com.mimenia.farmtown";
    public static readonly int revision = 4562;
}
