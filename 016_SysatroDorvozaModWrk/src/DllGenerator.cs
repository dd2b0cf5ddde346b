/*
 * Turns a model's C# source file into a DLL on disk, and loads such a DLL back as a built
 * workbench model. DllGenerator compiles the source into a DLL beside the input file. It
 * references the framework assemblies and the assemblies holding the model, simulator and fitter
 * types, and it records error text and a success flag instead of throwing. DllLoader creates the
 * first concrete TWorkModel type in a compiled DLL and builds it. A caller normally runs Generate,
 * checks Success, then hands Output to a DllLoader.
 */
namespace Sysatro.Dorvoza.ModWrk
{
   using Sysatro.Dorvoza.FileLib;
   using Sysatro.Dorvoza.ModFit;
   using Sysatro.Dorvoza.ModLib;
   using Sysatro.Dorvoza.ModObj;
   using Sysatro.Dorvoza.ModSim;
   using Sysatro.Dorvoza.NumLib.Fitting;
   using System;
   using System.CodeDom.Compiler;
   using System.IO;
   using System.Linq;
   using System.Reflection;
   using Microsoft.CSharp;

   ////////////////////////////////////////////////////////////////
   /// <summary>
   /// Compiles the C# source of a model (a .csh file written from GetCSH) into a DLL beside it,
   /// with the same name and the extension .dll.
   /// </summary>
   ////////////////////////////////////////////////////////////////

   public class DllGenerator
   {
      private readonly string file;

      public string Errors { get; private set; }

      public bool Success { get; private set; }

      public string Output
      {
         // For example, "models/pk.csh" gives "models/pk.dll" in the same folder.
         get { return Path.ChangeExtension(this.file, ".dll"); }
      }

      public DllGenerator(string file)
      {
         this.file = file;
      }

      public void Generate()
      {
         // GenerateInMemory is false, so the assembly is written to Output, where DllLoader can
         // later load it by path.
         var parameters = new CompilerParameters { GenerateExecutable = false, GenerateInMemory = false, OutputAssembly = this.Output };
         parameters.ReferencedAssemblies.AddRange(new[] { "System.dll", "System.Core.dll", "System.Xml.dll" });
         // Each type here only marks its assembly, whose file location is passed to the compiler
         // so the model source can use those libraries.
         foreach (Type type in new[] { typeof(TModel), typeof(TCompartment), typeof(Simulator), typeof(Fitter), typeof(FitModel), typeof(TWorkModel) })
         {
            parameters.ReferencedAssemblies.Add(type.Assembly.Location);
         }

         using (var provider = new CSharpCodeProvider())
         {
            CompilerResults results = provider.CompileAssemblyFromSource(parameters, this.file.ReadFile());
            // Only errors are kept, not warnings; with none, Errors is the empty string.
            this.Errors = string.Join(Environment.NewLine, results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString()));
            // Warnings alone still count as success.
            this.Success = !results.Errors.HasErrors;
         }
      }
   }

   ////////////////////////////////////////////////////////////////
   /// <summary>
   /// Loads a model compiled by DllGenerator: creates its model class (the first one derived
   /// from TWorkModel) and builds it.
   /// </summary>
   ////////////////////////////////////////////////////////////////

   public class DllLoader
   {
      private readonly string file;

      public TWorkModel Model { get; private set; }

      public DllLoader(string file)
      {
         this.file = file;
      }

      public void Load()
      {
         Assembly assembly = Assembly.LoadFrom(this.file);
         // Takes the first type in GetTypes order that is a non-abstract TWorkModel.
         Type type = assembly.GetTypes().FirstOrDefault(t => typeof(TWorkModel).IsAssignableFrom(t) && !t.IsAbstract);
         if (type == null)
         {
            throw new TypeLoadException(string.Format("{0} holds no model class.", this.file));
         }

         // The chosen type needs a public parameterless constructor, or Activator throws. Model is
         // set before Build, so if Build throws, Model still holds the unbuilt instance.
         this.Model = (TWorkModel)Activator.CreateInstance(type);
         this.Model.Build();
      }
   }
}
