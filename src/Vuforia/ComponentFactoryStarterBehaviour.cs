/*
 * On Awake, finds this class's own instance methods, public and non-public, and invokes each one
 * marked FactorySetter as a parameterless Action. The marked method installs
 * VuforiaBehaviourComponentFactory as the global BehaviourComponentFactory. A marked method that
 * is not void with no parameters makes CreateDelegate throw.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Reflection;

namespace Vuforia
{
    /// <summary>
    /// A custom handler that overrides BehaviourComponentFactory
    /// </summary>
    public class ComponentFactoryStarterBehaviour : MonoBehaviour
    {
        void Awake()
        {
            var methods = GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).ToList();
            methods.AddRange(GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly));
            foreach (MethodInfo method in methods)
            {
                // A method carrying several FactorySetter attributes runs once per attribute.
                foreach (Attribute attribute in method.GetCustomAttributes(true))
                {
                    if (attribute is FactorySetter)
                    {
                        (Delegate.CreateDelegate(typeof(Action), this, method) as Action)();
                    }
                }
            }
        }

        [FactorySetter]
        void SetBehaviourComponentFactory()
        {
            Debug.Log("Setting BehaviourComponentFactory");
            BehaviourComponentFactory.Instance = new VuforiaBehaviourComponentFactory();
        }
    }
}
