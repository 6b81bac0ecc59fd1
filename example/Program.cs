using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the scene and runs frames; each typed line stands for a tap: "Component.Method args" calls that
/// public method of the scene's component (or object), "hit A B" reports a collision, "wait N" lets N
/// seconds pass. After each line the screen is printed: the active panel and the text of every active
/// label.
/// </summary>
public static class Program
{
    /// <summary>Exits with 1 when a line failed or a script threw, so a scripted run can be checked.</summary>
    public static int Main()
    {
        bool failed = false;
        Scene.Load();
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            try
            {
                string result = Run(line);
                if (result != null)
                {
                    Console.WriteLine(result);
                }
            }
            catch (Exception e)
            {
                failed = true;
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
            }
            Console.WriteLine(Screen());
        }
        // The player leaves the app: a phone pauses it, and the engine writes PlayerPrefs as it quits.
        EngineHost.ApplicationPause(true);
        EngineHost.ApplicationQuit();
        return failed || EngineHost.Exceptions.Count > 0 ? 1 : 0;
    }

    /// <summary>Runs one typed line and returns what the called method returned, if anything.</summary>
    public static string Run(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words[0] == "wait")
        {
            EngineHost.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
            return null;
        }
        if (words[0] == "hit")
        {
            // No physics here: a collision is reported to both objects, each with the other.
            GameObject first = FindObject(words[1]);
            GameObject second = FindObject(words[2]);
            first.SendMessage("OnCollisionEnter", new Collision(second), SendMessageOptions.DontRequireReceiver);
            second.SendMessage("OnCollisionEnter", new Collision(first), SendMessageOptions.DontRequireReceiver);
            EngineHost.Step(1f / 30f);
            return null;
        }
        string[] target = words[0].Split('.');
        // As a scene button does, a line may name an object instead of a component.
        object component = (object)FindComponent(target[0]) ?? FindObject(target[0]);
        int count = words.Length - 1;
        foreach (MethodInfo method in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            ParameterInfo[] parameters = method.GetParameters();
            int required = Array.FindAll(parameters, p => !p.IsOptional).Length;
            if (method.Name != target[1] || count < required || count > parameters.Length)
            {
                continue;
            }
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                values[i] = i < count ? Convert(words[i + 1], parameters[i].ParameterType) : parameters[i].DefaultValue;
            }
            object result = method.Invoke(component, values);
            if (result is IEnumerator routine)
            {
                ((MonoBehaviour)component).StartCoroutine(routine);
                result = null;
            }
            EngineHost.Step(1f / 30f);
            return method.ReturnType == typeof(void) || result == null ? null : "= " + result;
        }
        throw new ArgumentException("no public method " + words[0] + " taking " + count + " arguments");
    }

    private static object Convert(string word, Type type)
    {
        return type.IsEnum ? Enum.Parse(type, word) : System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
    }

    /// <summary>The scene's component of that type and that name test, an active one first; null when none.</summary>
    private static Component Find(Type type, Predicate<Component> match)
    {
        Component found = null;
        foreach (Component component in UnityEngine.Resources.FindObjectsOfTypeAll(type))
        {
            if (match(component) && (found == null || (!found.gameObject.activeInHierarchy && component.gameObject.activeInHierarchy)))
            {
                found = component;
            }
        }
        return found;
    }

    private static MonoBehaviour FindComponent(string typeName)
    {
        return (MonoBehaviour)Find(typeof(MonoBehaviour), c => c.GetType().Name == typeName);
    }

    /// <summary>The scene object of that name, an active one first.</summary>
    private static GameObject FindObject(string name)
    {
        Component found = Find(typeof(Transform), c => c.name == name);
        if (found == null)
        {
            throw new ArgumentException("no component or object " + name + " in the scene");
        }
        return found.gameObject;
    }

    /// <summary>The active panel's name and the text of every active label.</summary>
    public static string Screen()
    {
        string screen = "[" + GUIController.instance.GetActivePanelName() + "]";
        foreach (UILabel label in (UILabel[])UnityEngine.Resources.FindObjectsOfTypeAll(typeof(UILabel)))
        {
            if (label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
            {
                screen += "\n  " + label.name + ": " + label.text;
            }
        }
        return screen;
    }
}
