using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using System.Text;

namespace Se.AlteTec.Reflection
{
	#region Classes

	/// <summary>
	/// The main class of the library, implements methods that can be used for reflection.
	/// </summary>
	public class ReflectionUtil
	{
		#region Constructors

		/// <summary>
		/// Private so the class serves only as a holder of static methods.
		/// </summary>
		private ReflectionUtil()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Used to Get the full name of the calling method.
		/// Format: "returnType Namespace.ClassName.MethodName(ParameterType1, ParameterType2 ... ParameterTypeN)".
		/// </summary>
		/// <returns>The full name of the calling method.</returns>
		public static string GetMethodFullName()
		{
			StackTrace stackTrace = new StackTrace();
			// Frame 0 is this method and frame 1 is its caller. This only holds while this method
			// is not inlined.
			StackFrame callingFrame = stackTrace.GetFrame(1);
			MethodBase method = callingFrame.GetMethod();

			return GetMethodFullName(method);
		}

		private static string GetMethodFullName(MethodBase method)
		{
			ParameterInfo[] parameters = method.GetParameters();
			string returnType = "void";
			// GetParameters leaves out the return value, which only a MethodInfo has.
			MethodInfo methodInfo = method as MethodInfo;
			if (methodInfo != null && methodInfo.ReturnType != typeof (void))
			{
				returnType = methodInfo.ReturnType.Name;
			}
			StringBuilder parameterTypes = new StringBuilder();
			foreach (ParameterInfo parameter in parameters)
			{
				if (parameter.IsRetval)
				{
					returnType = parameter.ParameterType.Name;
				}
				else
				{
					if (parameterTypes.Length > 0)
					{
						parameterTypes.Append(", ");
					}
					parameterTypes.Append(parameter.ParameterType.Name);
				}
			}


			// Uses the short Name of each type, so types from different namespaces with the same
			// name print alike.
			return returnType + " " + method.DeclaringType.FullName + "." + method.Name + "(" + parameterTypes.ToString() +
			       ")";
		}

		/// <summary>
		/// Used to Get the full name of the calling method.
		/// Format: "returnType Namespace.ClassName.MethodName(ParameterType1, ParameterType2 ... ParameterTypeN)".
		/// </summary>
		/// <returns>The full name of the calling method.</returns>
		public static string GetCalleeTypeMethodFullName()
		{
			StackFrame callingFrame = GetCalleeTypeFrame();
			if (callingFrame == null)
			{
				return null;
			}
			MethodBase method = callingFrame.GetMethod();

			return GetMethodFullName(method);
		}

		/// <summary>
		/// Used to Get the calling class's Type.
		/// </summary>
		/// <remarks>Use this method to create generic classes</remarks>
		/// <code>
		/// public class BaseClass
		/// {
		///		public static string SomeStaticString;
		///		protected static Type _myType;
		///		protected static Type MyType
		///		{
		///			if (_myType == null)
		///			{
		///				_myType = ReflectionUtil.GetCalleeType();
		///			}
		///			return _myType;
		///		}
		///		public static void SomeMethod()
		///		{
		///			// use reflection to access the public static field SomeStaticString
		///			// on the calling class.
		///			object value = ReflectionUtil.GetField(MyType, "SomeStaticString");
		///		}
		/// }
		/// 
		/// public class MyStaticClass : BaseClass
		/// {
		///		public static string SomeStaticString;
		/// }
		/// </code>
		/// <returns>The calling class's Type.</returns>
		public static Type GetCalleeType()
		{
			StackFrame callingFrame = GetCalleeTypeFrame();
			if (callingFrame == null)
			{
				return null;
			}
			MethodBase callingMethod = callingFrame.GetMethod();
			return callingMethod.ReflectedType;
		}

		/// <summary>
		/// Skips frames of ReflectionUtil, takes the first other type as the caller's type, and
		/// then returns the first frame whose type differs from it. Returns null when no such frame
		/// exists.
		/// </summary>
		private static StackFrame GetCalleeTypeFrame()
		{
			StackTrace stackTrace = new StackTrace();
			// With fewer than 2 frames there is nothing but this method on the stack.
			if (stackTrace.FrameCount < 2)
			{
				return null;
			}
			Type myType = null;
			for (int i = 1; i < stackTrace.FrameCount; i++)
			{
				StackFrame stackFrame = stackTrace.GetFrame(i);
				MethodBase method = stackFrame.GetMethod();
				// ReflectedType can be null for global or dynamic methods, and a null type never
				// matches the checks below.
				Type type = method.ReflectedType;
				if (myType == null && type != typeof (ReflectionUtil))
				{
					myType = type;
				}
				else if (myType != null && myType != type)
				{
					return stackFrame;
				}
			}
			return null;
		}

		/// <summary>
		/// Get the assembly of the calling class.
		/// </summary>
		/// <code>
		/// public class BaseClass
		/// {
		///		public static void SomeMethod()
		///		{
		///			// use reflection to access the public static field SomeStaticString
		///			// on the calling class.
		///			Assembly assembly = ReflectionUtil.GetCalleeAssembly();
		///		}
		/// }
		/// </code>
		/// <returns>The assembly of the calling class.</returns>
		public static Assembly GetCalleeAssembly()
		{
			StackTrace stackTrace = new StackTrace();
			if (stackTrace.FrameCount < 2)
			{
				return null;
			}
			Assembly myAssembly = null;
			// Returns the first assembly that differs from the assembly of frame 1. Since frame 1
			// is normally in ReflectionUtil's own assembly, the result is the first outside
			// caller.
			for (int i = 1; i < stackTrace.FrameCount; i++)
			{
				StackFrame stackFrame = stackTrace.GetFrame(i);
				MethodBase method = stackFrame.GetMethod();
				Type type = method.ReflectedType;
				if (myAssembly == null)
				{
					myAssembly = type.Assembly;
				}
				else if (myAssembly != type.Assembly)
				{
					return type.Assembly;
				}
			}
			// Null when every frame belongs to a single assembly.
			return null;
		}

		/// <summary>
		/// Get custom <see cref="Attribute">Attributes</see> from a <see cref="MemberInfo"/>.
		/// </summary>
		/// <param name="memberInfo">The <see cref="MemberInfo"/> object for a class, method, field, module, parameter etc;</param>
		public static Attribute[] GetAttributes(MemberInfo memberInfo)
		{
			return GetAttributes(memberInfo, null, false);
		}

		/// <summary>
		/// Get custom <see cref="Attribute">Attributes</see> from a <see cref="MemberInfo"/>.
		/// </summary>
		/// <param name="memberInfo">The <see cref="MemberInfo"/> object for a class, method, field, module, parameter etc;</param>
		/// <param name="inherit">When <c>true</c>, look up the hierarchy chain for the inherited custom attribute.</param>
		public static Attribute[] GetAttributes(MemberInfo memberInfo, bool inherit)
		{
			return GetAttributes(memberInfo, null, inherit);
		}

		/// <summary>
		/// Get custom <see cref="Attribute">Attributes</see> from a <see cref="MemberInfo"/>.
		/// </summary>
		/// <param name="memberInfo">The <see cref="MemberInfo"/> object for a class, method, field, module, parameter etc;</param>
		/// <param name="attributeType">The <see cref="System.Type">Type</see> of <see cref="Attribute"/> to return.
		/// if <c>null</c>, all attributes are returned.</param>
		public static Attribute[] GetAttributes(MemberInfo memberInfo, Type attributeType)
		{
			return GetAttributes(memberInfo, attributeType, false);
		}

		/// <summary>
		/// Get custom <see cref="Attribute">Attributes</see> from a <see cref="MemberInfo"/>.
		/// </summary>
		/// <param name="memberInfo">The <see cref="MemberInfo"/> object for a class, method, field, module, parameter etc;</param>
		/// <param name="attributeType">The <see cref="System.Type">Type</see> of <see cref="Attribute"/> to return.
		/// if <c>null</c>, all attributes are returned.</param>
		/// <param name="inherit">When <c>true</c>, look up the hierarchy chain for the inherited custom attribute.</param>
		public static Attribute[] GetAttributes(MemberInfo memberInfo, Type attributeType, bool inherit)
		{
			Attribute[] attributes;
			if (attributeType != null)
			{
				if (!typeof (Attribute).IsAssignableFrom(attributeType))
				{
					throw new ArgumentException("You can only get attribute types that inherits the System.Attribute class");
				}
				// Asked for by attribute type, the runtime returns an array typed as that type.
				attributes = memberInfo.GetCustomAttributes(attributeType, inherit) as Attribute[];
			}
			else
			{
				attributes = memberInfo.GetCustomAttributes(typeof (Attribute), inherit) as Attribute[];
			}
			return attributes;
		}

		/// <summary>
		/// Get all Types defined in the same assembly as baseType that
		/// see baseType as a base type.
		/// </summary>
		/// <remarks>
		/// This can be usefull when using plugins,
		/// it is pretty expensive to run in larger assemblies.
		/// </remarks>
		/// <param name="baseType">The base type to find</param>
		/// <returns>All Types that see T as a base type.</returns>
		public static Type[]
			GetDerivedTypes(Type baseType)
		{
			return GetDerivedTypes(baseType.Assembly, baseType);
		}

		/// <summary>
		/// Get all Types defined in a specific assembly, that
		/// see baseType as a base type.
		/// </summary>
		/// <remarks>
		/// This can be usefull when using plugins,
		/// it is pretty expensive to run in larger assemblies.
		/// </remarks>
		/// <param name="assembly">The assembly to search in</param>
		/// <param name="baseType">The base type to find</param>
		/// <returns>All Types that see T as a base type.</returns>
		public static Type[] GetDerivedTypes(Assembly assembly, Type baseType)
		{
			ArrayList types = new ArrayList();
			foreach (Type type in GetTypes(assembly))
			{
				// baseType itself is included, since a type is assignable from itself.
				if (baseType.IsAssignableFrom(type))
				{
					types.Add(type);
				}
			}
			return types.ToArray(typeof (Type)) as Type[];
		}

		/// <summary>
		/// Safe version of Assembly.GetTypes().
		/// </summary>
		/// <param name="assembly">The Assembly to use</param>
		/// <returns>All Types defined in the assembly.</returns>
		public static Type[] GetTypes(Assembly assembly)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException loadException)
			{
				// After a partial load failure, the array holds null in place of each type that
				// could not load. Callers such as GetDerivedTypes must allow for those nulls.
				return loadException.Types;
			}
		}

		/// <summary>
		/// Gets the PropertyType from an item's Property.
		/// </summary>
		/// <param name="type">The Type of the item.</param>
		/// <param name="name">The name of the property</param>
		/// <returns>The <see cref="Type"/> of the property</returns>
		public static Type GetItemPropertyType(Type type, string name)
		{
			if (type == null)
			{
				throw new ArgumentNullException("type");
			}
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}
			PropertyInfo property = type.GetProperty(name,
			                                         BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance |
			                                         BindingFlags.Static);
			if (property == null)
			{
				return null;
			}
			return property.PropertyType;
		}

		/// <summary>
		/// Gets the name of the application, this is defined by the getter in the apps assembly.
		/// </summary>
		/// <returns>The name of the application</returns>
		public static string GetApplicationName(bool includeVersion)
		{
			// GetEntryAssembly returns null in hosts with no managed entry point, such as ASP.NET
			// or some test runners. These three methods would then throw NullReferenceException.
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			string name = entryAssembly.GetName().Name;
			if (includeVersion)
			{
				name += " v" + entryAssembly.GetName().Version.ToString();
			}
			return name;
		}

		/// <summary>
		/// Gets the version of the application, this is defined by the assemblies assemblyVersion, it is usually
		/// edited in the AssemblyInfo.vb file.
		/// </summary>
		/// <returns></returns>
		public static string GetApplicationVersion()
		{
			Assembly entryAssembly = Assembly.GetEntryAssembly();
			return entryAssembly.GetName().Version.ToString();
		}

		/// <summary>
		/// Get the class name of the entry point.
		/// </summary>
		/// <returns>The Namespace and name of the class with the entry point.</returns>
		public static string GetApplicationClassName()
		{
			return Assembly.GetEntryAssembly().EntryPoint.DeclaringType.FullName;
		}

		/// <summary>
		/// Create an instance of an object.
		/// </summary>
		/// <param name="assembly">The assembly containing the type.</param>
		/// <param name="name">The name of the type defining the class of the object instance.</param>
		/// <param name="parameters">The parameters for the constructor.</param>
		/// <returns>An object instance.</returns>
		public static object CreateInstance(Assembly assembly, string name, params object[] parameters)
		{
			if (assembly == null)
			{
				throw new ArgumentNullException("assembly");
			}
			return CreateInstance(assembly.GetType(name), parameters);
		}

		/// <summary>
		/// Create an instance of an object.
		/// </summary>
		/// <param name="type">The type defining the class of the object instance.</param>
		/// <param name="parameters">The parameters for the constructor.</param>
		/// <returns>An object instance.</returns>
		public static object CreateInstance(Type type, params object[] parameters)
		{
			// Includes non-public constructors. The binder picks the constructor from the runtime
			// types of parameters, so a null argument can make the match ambiguous.
			return Activator.CreateInstance(type,
			                                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
			                                parameters, null);
		}

		/// <summary>
		/// Invoke a method on an object.
		/// </summary>
		/// <param name="type">The type to use.</param>
		/// <param name="name">The name of the method.</param>
		/// <param name="instance">The object instance to invoke the method on,
		/// use null for static methods.</param>
		/// <param name="parameters">The parameters for the method.</param>
		/// <returns>The result of the invoked method.</returns>
		public static object InvokeMethod(Type type, string name, object instance, params object[] parameters)
		{
			return InvokeMember(type, name, instance,
			                    BindingFlags.InvokeMethod | BindingFlags.Instance, parameters);
		}

		/// <summary>
		/// Get the value of a class property on an instance object.
		/// </summary>
		/// <param name="type">The type to use.</param>
		/// <param name="name">The name of the method.</param>
		/// <param name="instance">The object instance to invoke the method on,
		/// use null for static methods.</param>
		/// <returns>The result of the invoked method.</returns>
		public static object GetProperty(Type type, string name, object instance)
		{
			return InvokeMember(type, name, instance, BindingFlags.GetProperty | BindingFlags.Instance,
			                    new object[] {});
		}

		/// <summary>
		/// Set the value of a class property on an instance object.
		/// </summary>
		/// <param name="type">The type to use.</param>
		/// <param name="name">The name of the method.</param>
		/// <param name="instance">The object instance to invoke the method on,
		/// use null for static methods.</param>
		/// <returns>The result of the invoked method.</returns>
		public static object SetProperty(Type type, string name, object instance, object value)
		{
			return InvokeMember(type, name, instance, BindingFlags.SetProperty | BindingFlags.Instance,
			                    new object[] {value});
		}

		/// <summary>
		/// Get the value of a class Field on an instance object.
		/// </summary>
		/// <param name="type">The type to use.</param>
		/// <param name="name">The name of the method.</param>
		/// <param name="instance">The object instance to invoke the method on,
		/// use null for static methods.</param>
		/// <returns>The result of the invoked method.</returns>
		public static object GetField(Type type, string name, object instance)
		{
			return InvokeMember(type, name, instance, BindingFlags.GetField | BindingFlags.Instance,
			                    new object[] {});
		}

		/// <summary>
		/// Set the value of a class Field on an instance object.
		/// </summary>
		/// <param name="type">The type to use.</param>
		/// <param name="name">The name of the method.</param>
		/// <param name="instance">The object instance to invoke the method on,
		/// use null for static methods.</param>
		/// <returns>The result of the invoked method.</returns>
		public static object SetField(Type type, string name, object instance, object value)
		{
			return InvokeMember(type, name, instance, BindingFlags.SetField | BindingFlags.Instance,
			                    new object[] {value});
		}

		/// <summary>
		/// Invoke a static method on a type.
		/// </summary>
		/// <param name="type">The type's static method to find</param>
		/// <param name="name">The name of the static method</param>
		/// <param name="parameters">The method parameters</param>
		/// <returns>The result of the invoked method.</returns>
		public static object InvokeStaticMethod(Type type, string name, params object[] parameters)
		{
			return InvokeMember(type, name, null, BindingFlags.InvokeMethod | BindingFlags.Static,
			                    parameters);
		}

		/// <summary>
		/// Invoke a method on an instance and catch TargetInvocationExceptions
		/// and throw their InnerExceptions instead.
		/// </summary>
		/// <param name="type">The type to find the method on</param>
		/// <param name="name">The name of the method</param>
		/// <param name="instance">The instance to call the method on,
		/// set to null if it is a static method</param>
		/// <param name="flags">BindingFlags to use when finding the method.</param>
		/// <param name="parameters">The parameters for the method to invoke</param>
		/// <returns>The invoked method return object</returns>
		public static object InvokeMember(Type type, string name, object instance, BindingFlags flags, params object[] parameters)
		{
			// A null instance turns any call into a static lookup. This is how the instance
			// helpers above also serve static members.
			if (instance == null)
			{
				flags |= BindingFlags.Static;
				flags = flags & ~BindingFlags.Instance;
			}
			try
			{
				return type.InvokeMember(name, BindingFlags.Public | BindingFlags.NonPublic | flags, null, instance,
				                         parameters);
			}
			catch (TargetInvocationException target)
			{
				if (target.InnerException == null)
				{
					throw;
				}
				// Throwing the inner exception keeps its type for callers, but the stack trace is
				// reset to this line.
				throw target.InnerException;
			}
		}

		/// <summary>
		/// Get an array of types from an array of parameter objects.
		/// </summary>
		/// <param name="objects">The parameter objects to create types from.
		/// If an instance is null it's null will be returned for that type.</param>
		/// <returns>An array of types</returns>
		public static Type[] GetTypeArray(params object[] objects)
		{
			// A null array gives a null result, and a null element gives a null Type at that
			// position.
			if (objects == null)
			{
				return null;
			}
			Type[] types = new Type[objects.Length];
			for (int i = 0; i < objects.Length; i++)
			{
				object instance = objects[i];
				if (instance != null)
				{
					types[i] = instance.GetType();
				}
			}
			return types;
		}

		#endregion
	}

	#endregion
}
