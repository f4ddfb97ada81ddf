using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

/// <summary>
/// Gives the static state of a fresh process: every static field (not const, not readonly) of the assemblies'
/// non-generic types goes back to its default, then each type's static constructor runs again (which also sets the
/// readonly ones). Tests call it before each run so the engine, PlayerPrefs, scenes and the game start clean.
/// </summary>
public static class Fresh
{
    public static void Statics(params Assembly[] assemblies)
    {
        var types = assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.ContainsGenericParameters).ToList();
        const BindingFlags statics = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        foreach (var t in types)
            foreach (var f in t.GetFields(statics))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
        // A static constructor that reads another type's statics may run before that type's: those that fail run
        // again once the others have.
        var failed = new List<Type>();
        foreach (var t in types)
            try { RunTypeInitializer(t); } catch (Exception) { failed.Add(t); }
        foreach (var t in failed) RunTypeInitializer(t);
    }

    // TypeInitializer.Invoke does nothing once the runtime has run a static constructor, so it is called through
    // its function pointer.
    static void RunTypeInitializer(Type t)
    {
        var cctor = t.TypeInitializer;
        if (cctor == null) return;
        var method = new DynamicMethod("cctor", null, Type.EmptyTypes, t.Module, true);
        var il = method.GetILGenerator();
        il.Emit(OpCodes.Ldftn, cctor);
        il.EmitCalli(OpCodes.Calli, CallingConventions.Standard, null, null, null);
        il.Emit(OpCodes.Ret);
        try { ((Action)method.CreateDelegate(typeof(Action)))(); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }
}
