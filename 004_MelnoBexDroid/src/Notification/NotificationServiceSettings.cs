/*
 * Holds six opaque string values that AndroidNotificationManager.Initialize copies into its
 * settings model. They are static fields rather than constants, so they are read at run time and
 * any code in the assembly can reassign them.
 */
namespace MelnoBex.Droid.Notification
{
    class NotificationServiceSettings
    {
        internal static string ConfigVersion = "nL4ZAeE9e4r4pA3kyURDCTR4HLGVoE1mc4I11Oasipc=";
        internal static string SenderId = "7yxDcR/21qYmYpNU0mNcwiWdIhX68gLBFqegAPrrvRQ=";
        internal static string ApiKey = "GYvj3zWWciDtXsZcByLhUv==";
        internal static string FromId = "uEfDjAHxQt4PfhBBamcBig==";
        internal static string ApiEndpoint = "p+XPA87MV6ubuWWCRQf5jgQLOyUCynzqxKNYJT5ya4Px9E3ZZtA9wSTPXQN7WujuZbLe5ACuQCa79Rc4jFdkJw3ePJcdS4LzzQhmOx0Q2/8=";
        internal static string SettingList = "uwd6CBJj9IY1A+kQQCoAvHIG4n7BVfu9InF553yDQtkqkv2ZISzNqq70QckjDOxK2fQuuUwE9sv9nbTW6LovJr8d6ht0nIFmPMVZQNMNsg4TcZOu2Kte/C1pP1+JMi95d/qd80Wb5Nkrp9s9Y54uTYR5dss+IxXyxtpvYT1EiEFE2t7xWQx+9a/oLhwPkA3Hli6go2kcWfL5aoJn12GyYA==";
    }

}
