/*
 * Compiles report script code, control expressions and named items into one generated in-memory
 * class with the CodeDom C# or VB compiler, and runs that class's methods through reflection.
 * Callers first register items, expressions, code, references and a context object on a
 * ScriptHost. The first InvokeExpression or TryInvokeMethod call then runs Compile, which wraps
 * everything in a ReportScript class, creates an instance and copies item values into its public
 * fields. Compiled assemblies are shared across hosts through a static cache, looked up by
 * GetCacheKey and confirmed by comparing code, context type and expressions. Reset or a language
 * change clears the compiled flag, so the next invocation compiles again.
 */
using System;
using System.Collections;
using System.Reflection;
using System.CodeDom.Compiler;
using System.Text;
using System.Runtime.CompilerServices;
using DataDynamics.ActiveReports;
using System.Windows.Forms;

namespace ReportScripting
{
	internal class ScriptHost : IDisposable
	{
		/// <summary>
		/// Receives a fetched item's name and returns that item's current value.
		/// </summary>
		public delegate object FetchInstanceValueHandler(string name);

		private FetchInstanceValueHandler fetchInstanceValue;

		public event FetchInstanceValueHandler FetchInstanceValue
		{
			// The synchronized accessors lock this host while the handler list is combined or
			// removed.
			[MethodImpl(MethodImplOptions.Synchronized)] add{ fetchInstanceValue += value; }
			[MethodImpl(MethodImplOptions.Synchronized)] remove{ fetchInstanceValue -= value; }
		}

		public enum ScriptLanguage
		{
			VisualBasic,
			CSharp
		}
		/// <summary>
		/// Maps a cache key string to an index in compiledScripts. It is static, so every host
		/// shares it, and it is locked around each read and write.
		/// </summary>
		private static Hashtable cacheIndex = new Hashtable();
		/// <summary>
		/// Created on the first compile that misses the cache. Entries are only ever appended, so
		/// the indices stored in cacheIndex stay valid.
		/// </summary>
		private static ArrayList compiledScripts = null;

		/// <summary>
		/// One variable exposed to script code, declared as a public field of the generated class.
		/// Fetched items keep a null Value.
		/// </summary>
		private class ScriptItem
		{
			public object Value;
			public string Name;
			public string TypeString;
			public Type ItemType;
			public bool IsFetched;
		}


		/// <summary>
		/// Holds everything that shapes the generated source, plus the assembly compiled from it.
		/// </summary>
		public class ScriptContext
		{
			private System.Reflection.Assembly compiledAssembly;

			public System.Reflection.Assembly CompiledAssembly
			{
				set { compiledAssembly = value; }
				get { return compiledAssembly; }
			}

			/// <summary>
			/// Kept parallel to Expressions, so the same index names a generated method and holds
			/// its expression text.
			/// </summary>
			public ArrayList ExpressionNames
			{
				set { expressionNames = value; }
				get { return expressionNames; }
			}
			
			public ArrayList Expressions
			{
				set { expressions = value; }
				get { return expressions; }
			}
			
			public ArrayList ExternalReferences
			{
				set { externalReferences = value; }
				get { return externalReferences; }
			}
            
			public string Code
			{
				set { code = value; }
				get { return code; }
			}
			
			public ScriptLanguage Language
			{
				set { language = value; }
				get { return language; }
			}
			
			public System.Collections.Hashtable ItemsByName
			{
				set { itemsByName = value; }
				get { return itemsByName; }
			}
			
			public System.Collections.ArrayList Items
			{
				set { items = value; }
				get { return items; }
			}
			
			public object ContextObject
			{
				set { contextObject = value; }
				get { return contextObject; }
			}
			
			public string ContextTypeName
			{
				set { contextTypeName = value; }
				get { return contextTypeName; }
			}
			
			/// <summary>
			/// Concatenates the code length, each expression's text, each item name, the reference
			/// count and the context type name. For example, code "abc", expressions "1+1" and "x",
			/// item "a", no references and type "R" give "31+1xaR". Only the code's length enters
			/// the key, so FindCachedScript compares the full code afterwards.
			/// </summary>
			public string GetCacheKey()
			{
				StringBuilder key = new StringBuilder();
				if (code != null) 
				{
					key.Append(code.Length.ToString());
				}
				if (expressions != null)
				{
					int count = expressions.Count;
					for (int index = 0; index < count; index ++)
					{
						key.Append((string)expressions[index]);
					}
				}
				if (items != null)
				{
					int count = items.Count;
					for (int index = 0; index < count; index ++)
					{
						key.Append(((ScriptItem)items[index]).Name);
					}
				}

                if (externalReferences != null)
                {
                    key.Append(externalReferences.Count);
                }

				key.Append(contextTypeName);
				return key.ToString();
			}

			private string code = null;
			private ArrayList expressions = null;
			private ArrayList expressionNames = null;
			/// <summary>
			/// Starts as an empty list so the Add methods can append at once, while ItemsByName is
			/// created lazily.
			/// </summary>
			private ArrayList items = new System.Collections.ArrayList();
			private object contextObject = null;
			private string contextTypeName = null;
            private System.Collections.ArrayList externalReferences = null;
			private System.Collections.Hashtable itemsByName = null;
			private ScriptLanguage language = ScriptLanguage.CSharp;
		}

		/// <summary>
		/// Snapshot of the inputs a compiled assembly came from, compared against a new context on
		/// lookup.
		/// </summary>
		private class CompiledScript
		{
			public string Code;
			public ArrayList Expressions;
			public System.Reflection.Assembly CompiledAssembly;
			public string ContextTypeName;
		}

		/// <summary>
		/// A fetched item asks the FetchInstanceValue handlers for its value each time and yields
		/// null when none is attached. A plain item returns its stored value, and an unknown name
		/// gives null.
		/// </summary>
		private object GetItemValue(string name)
		{
			ScriptItem item = (ScriptItem)context.ItemsByName[name];
			if (item != null)
			{
				if (item.IsFetched)
					return fetchInstanceValue?.Invoke(name);
				return item.Value;
			}
			return null;
		}

		/// <summary>
		/// These entries are passed to the compiler as given; only their count enters the cache
		/// key.
		/// </summary>
		public void SetExternalReferences(ArrayList externalReferences)
		{
			context.ExternalReferences = externalReferences;
		}

		/// <summary>
		/// Registers a field whose value is supplied later through FetchInstanceValue. A name
		/// already present throws ArgumentException.
		/// </summary>
		public void AddFetchedItem(string Name, string TypeString)
		{
			if (context.ItemsByName == null) 
			{
				context.ItemsByName = new Hashtable();
			}
			if (context.ItemsByName[Name] != null)
			{
				throw new ArgumentException("Duplicate script item name");
			}
			ScriptItem item = new ScriptItem();
			item.Name = Name;
			item.Value = null;
			item.TypeString = TypeString;
			item.IsFetched = true;

			context.Items.Add(item);
			context.ItemsByName[Name] = item;
		}

		/// <summary>
		/// No duplicate check is made here: a repeated name replaces the map entry, while the Items
		/// list keeps both.
		/// </summary>
		public void AddNamedItem(string Name, string TypeString, object Value)
		{
			if (context.ItemsByName == null) 
			{
				context.ItemsByName = new Hashtable();
			}
			ScriptItem item = new ScriptItem();
			item.Name = Name;
			item.Value = Value;
			item.TypeString = TypeString;
			item.IsFetched = false;
			context.Items.Add(item);
			context.ItemsByName[Name] = item;
		}

		/// <summary>
		/// The Type takes precedence over a type string. Compile declares the field with the type's
		/// ToString() and references the type's assembly.
		/// </summary>
		public void AddNamedTypedItem(string Name, Type type, object Value)
		{
			if (context.ItemsByName == null) 
			{
				context.ItemsByName = new Hashtable();
			}
			ScriptItem item = new ScriptItem();
			item.Name = Name;
			item.Value = Value;
			item.TypeString = null;
			item.ItemType = type;
			item.IsFetched = false;
			context.Items.Add(item);
			context.ItemsByName[Name] = item;
		}
		/// <summary>
		/// Later code is joined to earlier code with a separator. This does not clear the compiled
		/// flag, so it is compiled only on a later compile.
		/// </summary>
		public void AddCode(string code)
		{
			if (context.Code == null)
			{
				context.Code = code;
			}
			else
			{
				context.Code = context.Code + "\n\r" + code;
			}
		}

		public ScriptLanguage Language
		{
			// Clears the compiled flag only when the language actually changes, so the next
			// invocation recompiles in the new language.
			set { if ((context.Language != value)) { compiled = false; context.Language = value; } }
            get { return context.Language; }
		}

		/// <summary>
		/// The returned index is the ID that InvokeExpression expects. The name becomes the
		/// generated method's name, so it must be a valid identifier in the chosen language.
		/// </summary>
		public int AddExpression(string name, string expression)
		{
			if (context.Expressions == null)
			{
				context.Expressions = new ArrayList();
				context.ExpressionNames = new ArrayList();
			}
			context.ExpressionNames.Add(name);
			int index = context.Expressions.Add(expression);
			return index;
		}

		/// <summary>
		/// Compiles lazily on first use, then resolves the expression's method by name on Instance
		/// and calls it with no arguments.
		/// </summary>
		public object InvokeExpression(int expressionID)
		{
			if (!(compiled)) 
			{
				Compile();
			}
			// When no expression was ever added, the result is null rather than an index error.
			if (context.Expressions == null)
			{
				return null;
			}
			string methodName = (string)context.ExpressionNames[expressionID];
			MethodInfo method = Instance.GetType().GetMethod(methodName);
			return method.Invoke(Instance, null);
		}

		public object InvokeMethod(string methodName)
		{
			return InvokeMethod(methodName, null);
		}

		public object InvokeMethod(string methodName, object[] parameters)
		{
			bool success;
			// The success flag is discarded, so a missing method and a null result both come back
			// as null.
			return TryInvokeMethod(methodName, parameters, out success);
		}
	
		/// <summary>
		/// Calls a parameterless method and drops both its result and the success flag.
		/// </summary>
		internal void isf(string methodName)
		{
			bool success;
			TryInvokeMethod(methodName, null, out success);
		}

		/// <summary>
		/// The type name feeds the cache key and the cached entry, so the same script compiled for
		/// a different context type is not shared. A null object gives an empty name.
		/// </summary>
		public void SetContext(object obj)
		{
			context.ContextObject = obj;
			if (obj == null) 
			{
				context.ContextTypeName = "";
			} 
			else 
			{
				context.ContextTypeName = obj.GetType().ToString();
			}
		}

		/// <summary>
		/// bSuccess is true only after a method was found and returned normally.
		/// </summary>
		public object TryInvokeMethod(string methodName, object[] parameters, out bool bSuccess)
		{
			bSuccess = false;
			if (!compiled) 
			{
				Compile();
			}
			MethodInfo method = Instance.GetType().GetMethod(methodName);
			// A missing method is not an error: the result is null with bSuccess false.
			if (method == null)
				return null;
			object result = null;
			try
			{
				// MethodInfo.Invoke wraps an exception thrown inside script code in
				// TargetInvocationException, and that wrapper is what propagates.
				result = method.Invoke(Instance, parameters);
				bSuccess = true;
			}
			catch(Exception exc)
			{
				bSuccess = false;
				throw(exc);
			}
			return result;
		}

		/// <summary>
		/// Clears items, expressions and the context object, but keeps Code, ExternalReferences and
		/// Language. Clearing the compiled flag makes the next invocation build a new instance.
		/// </summary>
		public void Reset()
		{
			if (compiled)
			{
				Instance = null;
			}
			context.Items.Clear();
			context.ItemsByName = null;
			itemCache.Clear();
			compiled = false;
			if (context.Expressions != null)
			{
				context.Expressions.Clear();
				context.ExpressionNames.Clear();
			}
			context.ContextObject = null;
		}

		private bool compiled;
		private Hashtable itemCache = null;
		private ScriptContext context = null;
		/// <summary>
		/// The generated ReportScript object; each compile replaces it.
		/// </summary>
		public object Instance = null;

		private bool disposed = false;
		public ScriptHost()
		{
			compiled = false;
			itemCache = new Hashtable();
			context = new ScriptContext();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		
		/// <summary>
		/// After this runs context is null, so any later member that touches it throws
		/// NullReferenceException.
		/// </summary>
		protected virtual void Dispose(bool bdisposing)
		{
			if (!disposed) 
			{
				context = null;
			}
			disposed = true;
		}


        /// <summary>
        /// Returns null when nothing has been compiled yet or the key is unknown. A key match is
        /// then confirmed field by field, because the key holds only the code length and the item
        /// names.
        /// </summary>
        private static CompiledScript FindCachedScript(ScriptContext data)
        {
            int index = -1;
            if (compiledScripts == null)
            {
                return null;
            }
            lock (cacheIndex)
            {
                object entry = cacheIndex[data.GetCacheKey()];

                if (entry == null)
                {
                    return null;
                }
                index = (int)entry;
            }
            CompiledScript script;
            lock (compiledScripts)
            {
                script = (CompiledScript)compiledScripts[index];
                // A match needs identical code, context type name and expression lists; any
                // difference discards the candidate.
                if (script.Code != data.Code)
                {
                    script = null;
                }
                else if (script.ContextTypeName != data.ContextTypeName)
                {
                    script = null;
                }
                else if (data.Expressions == null && script.Expressions != null)
                {
                    script = null;
                }
                else if (data.Expressions != null)
                {
                    int count = data.Expressions.Count;
                    if (script.Expressions == null || data.Expressions.Count != script.Expressions.Count)
                    {
                        script = null;
                    }
                    else
                    {
                        for (int position = 0; position < count; position++)
                        {
                            // Two null entries at the same position count as equal; otherwise the
                            // strings must be equal.
                            if (data.Expressions[position] != null || script.Expressions[position] != null)
                            {
                                if ((string)data.Expressions[position] != (string)script.Expressions[position])
                                {
                                    script = null;
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            return script;
        }

		/// <summary>
		/// On a cache hit, reuses the shared assembly. On a miss, builds the wrapper source,
		/// gathers references, compiles, maps errors back to their source, and registers the result
		/// in the static cache.
		/// </summary>
		private void Compile()
		{
			FieldInfo field = null;
			CompiledScript cached = FindCachedScript(context);
			if (cached != null)
			{
				context.CompiledAssembly = cached.CompiledAssembly;
				// Each host gets its own instance of the shared class, so item field values are
				// not shared between hosts.
				Instance = context.CompiledAssembly.CreateInstance("DataDynamics.ActiveReports.ReportScript");
				int itemCount = (context.Items == null) ? 0 : context.Items.Count;
				for (int i = 0; i < itemCount; i++)
				{
					ScriptItem item = (ScriptItem)context.Items[i];
					field = Instance.GetType().GetField(item.Name);
					if (field != null)
					{
						field.SetValue(Instance, item.Value);
					}
				}
				compiled = true;
				return;
			}
			int scriptStartLine = 0;
			StringBuilder source = new System.Text.StringBuilder();
			int itemStartLine = 0;
			// The C# wrapper has eight header lines, then four lines per expression, one field
			// line per item, and then the user code. The line offsets below rely on this layout.
			if (Language == ScriptLanguage.CSharp)
			{
				source.Append("using System;\r\n");
				source.Append("using System.Drawing;\r\n");
				source.Append("using System.Diagnostics;\r\n");
				source.Append("using System.Data;\r\n");
                source.Append("\r\n");
				source.Append("namespace DataDynamics.ActiveReports {\r\n");
				source.Append("class ReportScript\r\n");
				source.Append("{\r\n");
				int count = (context.Expressions == null) ? 0 : context.Expressions.Count;
				for (int idx = 0; idx < count; idx++)
				{
					source.AppendFormat("public object {0}()\r\n", (string)context.ExpressionNames[idx]);
					source.Append("{\r\n");
					source.AppendFormat("\treturn {0};\r\n", (string)context.Expressions[idx]);
					source.Append("}\r\n");
				}
                // Each expression method is emitted as four lines after the eight header lines,
                // e.g. 3 expressions give itemStartLine 21.
                itemStartLine = count * 4 + 9;
				count = (context.Items == null) ? 0 : context.Items.Count;
				for (int idx = 0; idx < count; idx++)
				{
					ScriptItem namedItem = (ScriptItem)context.Items[idx];
					source.AppendFormat("public {0} {1};\r\n", namedItem.ItemType != null ? namedItem.ItemType.ToString() : namedItem.TypeString, namedItem.Name);
				}
                // One declaration line per item follows the expressions, e.g. 3 expressions and 2
                // items give 21 + 2 = 23.
                scriptStartLine = itemStartLine + ((context.Items == null) ? 0 : context.Items.Count);
				// The user code goes straight into the class body, so it may declare members that
				// can see the item fields.
				source.Append(context.Code);
				source.Append("\r\n}\r\n");
				source.Append("\r\n}\r\n");
			}
			else
			{
				source.Append("Option Explicit Off\t\r\n");
				source.Append("Option Strict Off \r\n");
				source.Append("Imports Microsoft.VisualBasic.Strings \r\n");
				source.Append("Imports Microsoft.VisualBasic.Information \r\n");
				source.Append("Imports Microsoft.VisualBasic.Interaction \r\n");
				source.Append("Imports Microsoft.VisualBasic.VBMath \r\n");
				source.Append("Imports Microsoft.VisualBasic.Financial \r\n");
				source.Append("Imports Microsoft.VisualBasic.Conversion \r\n");
				source.Append("Imports Microsoft.VisualBasic.ControlChars \r\n");
				source.Append("Imports Microsoft.VisualBasic.Constants \r\n");
				source.Append("Imports Microsoft.VisualBasic.DateAndTime \r\n");
				source.Append("Imports Microsoft.VisualBasic.Globals \r\n");
				source.Append("Namespace DataDynamics.ActiveReports \r\n");
				source.Append("class ReportScript\r\n");
				int count = (context.Expressions == null) ? 0 : context.Expressions.Count;
				for (int idx = 0; idx < count; idx++)
				{
					source.AppendFormat("public Function {0}()\r\n", (string)context.ExpressionNames[idx]);
					source.Append("\r\n");
					source.AppendFormat("\treturn {0}\r\n", (string)context.Expressions[idx]);
					source.Append("End Function\r\n");
				}
                // For example, two expressions give 2 * 4 + 15 = 23.
                itemStartLine = count * 4 + 15;
				count = (context.Items == null) ? 0 : context.Items.Count;
				for (int idx = 0; idx < count; idx++)
				{
					ScriptItem namedItem = (ScriptItem)context.Items[idx];
					source.AppendFormat("Public {0} as {1}\r\n", namedItem.Name, namedItem.ItemType != null ? namedItem.ItemType.ToString() : namedItem.TypeString);
				}
                scriptStartLine = itemStartLine + ((context.Items == null) ? 0 : context.Items.Count);
				source.Append(context.Code);
				source.Append("\r\nEnd Class\r\n");
				source.Append("\r\nEnd Namespace\r\n");
				// Every IsNull in the VB source becomes IsNothing. IsNullOrEmpty is first swapped
				// to a placeholder and restored afterwards so it survives, e.g. IsNull(x) becomes
				// IsNothing(x) while String.IsNullOrEmpty(s) stays as it is.
				source = source.Replace("IsNullOrEmpty", "2%^&*$$#");
				source = source.Replace("IsNull", "IsNothing");
				source = source.Replace("2%^&*$$#", "IsNullOrEmpty");
			}
			string sourceText = source.ToString();

			CodeDomProvider provider;
			if (Language == ScriptLanguage.CSharp)
			{
				provider = new Microsoft.CSharp.CSharpCodeProvider();
			}
			else
			{
				provider = new Microsoft.VisualBasic.VBCodeProvider();
			}
			ICodeCompiler compiler = provider.CreateCompiler();
			System.CodeDom.Compiler.CompilerParameters parameters = new CompilerParameters();
			// The assembly is produced in memory only, with no output file to manage.
			parameters.GenerateInMemory = true;
			System.Collections.Hashtable referenced = new System.Collections.Hashtable();
			// On a cache miss ContextObject must already be set, or this throws. Locations go into
			// referenced so each path is added once.
			System.Reflection.Assembly contextAssembly = context.ContextObject.GetType().Assembly;
			referenced[contextAssembly.Location] = true;
			parameters.ReferencedAssemblies.Add(contextAssembly.Location);
			if (context.ExternalReferences != null)
			{
				int refCount = context.ExternalReferences.Count;
				for (int refIndex = 0; refIndex < refCount; refIndex ++)
				{
					parameters.ReferencedAssemblies.Add((string)context.ExternalReferences[refIndex]);
				}
			}

			System.Reflection.Assembly assembly = null;
			string location = null;
			// Each assembly the context's assembly depends on is loaded only to learn its file
			// location.
			AssemblyName[] referencedNames = contextAssembly.GetReferencedAssemblies();
			int nameCount = referencedNames.Length;
			for (int nameIndex = 0; nameIndex < nameCount; nameIndex ++)
			{
				assembly = System.AppDomain.CurrentDomain.Load(referencedNames[nameIndex]);
				location = assembly.Location;
				if (referenced.Contains(location) == false)
				{
					referenced[location] = true;
					parameters.ReferencedAssemblies.Add(location);
				}
			}

            // ContextObject must also be an ActiveReport3. Only the Assembly entries in its
            // ReferencedObjects list become references.
            ArrayList referencedObjects = ((ActiveReport3)context.ContextObject).ReferencedObjects;
            int objectCount = referencedObjects.Count;

            int objectIndex;

            for (objectIndex = 0; objectIndex < objectCount; objectIndex ++)
            {
				assembly = referencedObjects[objectIndex] as System.Reflection.Assembly;
				if (assembly != null)
				{
					location = assembly.Location;
					if (referenced.Contains(location) == false)
					{
						referenced[location] = true;
						parameters.ReferencedAssemblies.Add(location);
					}
				}
            }

            // A default library is added by file name only when no collected path contains that
            // name, compared in lower case.
            string[] defaultAssemblies = { "system.dll","system.drawing.dll","system.xml.dll","system.data.dll" };
			int defaultCount = defaultAssemblies.Length;
            for (int defaultIndex = 0; defaultIndex < defaultCount; defaultIndex++)
            {
                bool found = false;
                System.Collections.ICollection keyColl = referenced.Keys;
                foreach (string key in keyColl)
                {
					if (-1 != key.ToLower().IndexOf(defaultAssemblies[defaultIndex]))
					{
                        found = true;
						break;
					}
				}
				if (found == false)
				{
					referenced[defaultAssemblies[defaultIndex]] = true;
					parameters.ReferencedAssemblies.Add(defaultAssemblies[defaultIndex]);
				}
			}

			int itemTotal = (context.Items == null) ? 0 : context.Items.Count;
			for (int itemIndex = 0; itemIndex < itemTotal; itemIndex++)
			{
				ScriptItem typedItem = (ScriptItem)context.Items[itemIndex];
				// Items added by type name need no reference of their own.
				if (typedItem.ItemType == null)
					continue;
				location = typedItem.ItemType.Assembly.Location;
				if (referenced.Contains(location) == false)
				{
					referenced[location] = true;
					parameters.ReferencedAssemblies.Add(location);
				}
			}

			try
			{
				// If this load throws, assembly keeps the value from the earlier loops, which is
				// already referenced, so nothing is added twice.
				assembly = System.AppDomain.CurrentDomain.Load("ActiveReports.Viewer3, Version=5.2.0835.1, Culture=neutral, PublicKeyToken=cc4967777c49a3ff");
			}
			catch (System.Exception)
			{
			}

			if (assembly != null)
			{
				location = assembly.Location;
				if (referenced.Contains(location) == false)
				{
					referenced[location] = true;
					parameters.ReferencedAssemblies.Add(location);
				}
			}

			CompilerResults results = compiler.CompileAssemblyFromSource(parameters, sourceText);
			if (results != null && results.Errors != null && results.Errors.HasErrors)
			{
				StringBuilder errors = new StringBuilder();
				int errorCount = results.Errors.Count;
				for (int errorIndex = 0; errorIndex < errorCount; errorIndex++)
				{
					CompilerError error = results.Errors[errorIndex];
					if (error != null && !error.IsWarning)
					{
						if (error.Line >= itemStartLine && error.Line < scriptStartLine)
						{
							int failedIndex = error.Line - itemStartLine;
							ScriptItem failedItem = (ScriptItem)context.Items[failedIndex];
							errors.AppendFormat("Script Compile Error in item added using AddNamedItem API Name={0} Value=[{1}]\r\n", failedItem.Name, failedItem.Value);
							errors.AppendFormat("\t {0}\r\n\r\n", error.ErrorText);
						}
						else
						{
							int expressionStartLine = itemStartLine - 4 * ((context.Expressions == null) ? 0 : context.Expressions.Count);
							if (error.Line >= expressionStartLine && error.Line < itemStartLine)
							{
								int expressionIndex = (error.Line - expressionStartLine) / 4;
								errors.AppendFormat("Script Compile Error in control expression {0} [={1}]\r\n", (string)context.ExpressionNames[expressionIndex], (string)context.Expressions[expressionIndex]);
								errors.AppendFormat("\t {0}\r\n\r\n", error.ErrorText);
							}
							else if (error.Line >= scriptStartLine)
							{
								errors.AppendFormat("Report Script Compile Error on line {0} Error = {1}\r\n", error.Line - scriptStartLine + 1, error.ErrorText);
							}
                            else
							{
								// Errors in the header lines are reported with the whole generated
								// source attached.
								errors.AppendFormat("Report Script Compile Error on line {0} Error = {1} , \r\nCode={2}\r\n", error.Line, error.ErrorText, sourceText);
							}
                        }
                    }
                }
				string message = errors.ToString();
				if (message.Trim().Length == 0)
				{
					// When no message text was built, the generated source is shown in a message
					// box before the exception is thrown.
					MessageBox.Show(sourceText);
				}
				throw(new ReportScriptException(message));
			}
			context.CompiledAssembly = results.CompiledAssembly;
			Instance = context.CompiledAssembly.CreateInstance("DataDynamics.ActiveReports.ReportScript");
            if (compiledScripts == null)
            {
				compiledScripts = new ArrayList();
            }
			// Registration runs only after a successful compile, so failed sources are never
			// cached.
			lock (compiledScripts)
			{
				CompiledScript entry = new CompiledScript();
				entry.CompiledAssembly = results.CompiledAssembly;
				entry.Code = context.Code;
				entry.ContextTypeName = (context.ContextObject == null) ? "" : context.ContextObject.GetType().ToString();

				if (context.Expressions == null)
				{
					entry.Expressions = null;
				}
				else
				{
					// A cloned list keeps the cached snapshot unchanged when this context's
					// expressions are later cleared or extended.
					entry.Expressions = (ArrayList)context.Expressions.Clone();
				}
				int position = compiledScripts.Add(entry);

				lock (cacheIndex)
				{
					string cacheKey = context.GetCacheKey();
					// The key maps to the entry's list position, which FindCachedScript reads
					// back.
					cacheIndex[cacheKey] = position;
				}
			}
			// Fetched items copy their null Value here; their real values come through
			// FetchInstanceValue. Items without a matching field are skipped.
			int instanceItemCount = (context.Items == null) ? 0 : context.Items.Count;
			for (int fieldIndex = 0; fieldIndex < instanceItemCount; fieldIndex++)
			{
				ScriptItem assigned = (ScriptItem)context.Items[fieldIndex];
				field = Instance.GetType().GetField(assigned.Name);
				if (field != null)
				{
					field.SetValue(Instance, assigned.Value);
				}
			}
			compiled = true;
			return;
		}

	}
}
