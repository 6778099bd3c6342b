/*
 * Supplies a client Settings object filled with fixed defaults: the server endpoint, the
 * application and load-balancing names, unreliable sending and a timeout of 20 * 1000.
 * GetDefaultSettings builds a new instance on each call.
 */
using Photon.MmoDemo.Client;

public class UnitySettings : Settings
{
     private const string serverAddress = "10.1.10.114:5055";
     private const string applicationName = "MmoDemo";
     private const string loadbalanceApplicationName = "Master";
     private const int serverTimeout = 20 * 1000;
     private const bool sendReliable = false;

     public static UnitySettings GetDefaultSettings()
     {
         return new UnitySettings
         {
             ServerAddress = serverAddress,
             ApplicationName = applicationName,
             LoadbalanceApplicationName = loadbalanceApplicationName,
             SendReliable = sendReliable,
             ServerTimeout = serverTimeout
         };
     }
}
