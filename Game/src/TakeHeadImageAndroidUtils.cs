/*
 * Static helpers that use Unity's Android bridge to call parameterless static Java methods by
 * name, each call loading the class named in fullClassName.
 */
using UnityEngine;

public class TakeHeadImageAndroidUtils {
    /// <summary>
    /// Fully qualified Java class whose static methods both helpers invoke.
    /// </summary>
    private static string fullClassName = "com.velbenix.apps.brainpk.TakeHeadImageUtils";
    private static string unityClass = "com.velbenix.apps.brainpk.MainActivity";

    public static void takeFromCamera()
    {
        AndroidJavaClass jchassisCtrl = new AndroidJavaClass(fullClassName);
        if (jchassisCtrl != null)
        {
            // Invokes the Java static method by its exact name.
            jchassisCtrl.CallStatic("takeFromCamera");
        }
    }

    public static void takeFromAlbum()
    {
        AndroidJavaClass jchassisCtrl = new AndroidJavaClass(fullClassName);
        if (jchassisCtrl != null)
        {
            jchassisCtrl.CallStatic("takeFromAlbum");
        }
    }
}
