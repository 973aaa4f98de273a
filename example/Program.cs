// Plays the game's part: signs a player in with Facebook, start to end.
using System;
using System.Threading;
using SignAPI;

public static class Program
{
    public static void Main()
    {
        ManualResetEventSlim signedIn = new ManualResetEventSlim();

        Facebook.GetSignCode(signCode => Facebook.GetUserData(signCode, (userResponseData, error) =>
        {
            Console.WriteLine(error == Facebook.Error.None ? $"Signed in: id {userResponseData.id}, first name {userResponseData.first_name}" : $"Sign-in failed: {error}");
            signedIn.Set();
        }));

        signedIn.Wait();
    }
}
