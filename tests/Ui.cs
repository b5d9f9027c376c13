namespace UpdatePackage.Tests
{
   using System;
   using System.CodeDom.Compiler;
   using System.Collections.Generic;
   using System.IO;
   using System.Linq;
   using System.Reflection;
   using System.Resources;
   using System.Windows.Forms;
   using Microsoft.CSharp;
   using NUnit.Framework;

   /// <summary>Drives the program's own message loops from a timer, as a user would: each tick answers
   /// an open message box, or runs the test's next step.</summary>
   internal sealed class Ui
   {
      private readonly Queue<Func<bool>> m_Steps;
      private readonly Queue<DialogResult> m_Answers;
      private readonly List<Form> m_Answered = new List<Form>();
      private readonly DateTime m_Deadline = DateTime.Now.AddSeconds(90);
      private Exception m_Failure;
      private static Ui s_Current;

      /// <summary>The text of each message box, in the order they were shown.</summary>
      public readonly List<string> Messages = new List<string>();

      private Ui(DialogResult[] answers, Func<bool>[] steps)
      {
         m_Answers = new Queue<DialogResult>(answers);
         m_Steps = new Queue<Func<bool>>(steps);
      }

      /// <summary>Runs program, which runs a message loop, while the steps run in turn; a step is
      /// done when it returns true. Message boxes get the given answers in turn, then OK.</summary>
      public static Ui Run(Action program, DialogResult[] answers, params Func<bool>[] steps)
      {
         Ui ui = new Ui(answers, steps);
         s_Current = ui;
         using( Control invoker = new Control() )
         {
            // The ticks come from another thread and run on this one, in whichever message loop runs.
            Assert.AreNotEqual(IntPtr.Zero, invoker.Handle);
            using( System.Threading.Timer timer = new System.Threading.Timer(
                      state => invoker.BeginInvoke(new EventHandler(ui.OnTick), null, EventArgs.Empty), null, 50, 50) )
            {
               program();
            }
         }
         if( null != ui.m_Failure )
         {
            throw ui.m_Failure;
         }
         Assert.AreEqual(0, ui.m_Steps.Count, "the program ended before every step ran");
         return ui;
      }

      /// <summary>Runs the wizard window the way Program.Main runs it.</summary>
      public static Ui RunWizard(DialogResult[] answers, params Func<bool>[] steps)
      {
         return Run(() => Application.Run(new UpdateWizardForm()), answers, steps);
      }

      /// <summary>Runs the program's entry point.</summary>
      public static Ui RunMain(DialogResult[] answers, params Func<bool>[] steps)
      {
         return Run(() => typeof(UpdateWizardForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] }), answers, steps);
      }

      private void OnTick(object sender, EventArgs e)
      {
         // A message box is answered once its buttons are in place.
         Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(
            f => "MessageBoxForm" == f.GetType().Name && f.Visible && (bool) Field(f, "buttons_placed") && !m_Answered.Contains(f));
         if( null != box )
         {
            m_Answered.Add(box);
            Messages.Add((string) Field(box, "msgbox_text"));
            // As its button does, the answer closes the box with that result.
            box.DialogResult = (0 < m_Answers.Count) ? m_Answers.Dequeue() : DialogResult.OK;
            return;
         }
         if( DateTime.Now > m_Deadline && null == m_Failure )
         {
            m_Failure = new TimeoutException("the program did not end in time; steps left: " + m_Steps.Count);
            Application.Exit();
         }
         if( 0 == m_Steps.Count )
         {
            return;
         }
         try
         {
            if( m_Steps.Peek()() )
            {
               m_Steps.Dequeue();
            }
         }
         catch( Exception exc )
         {
            m_Failure = exc;
            m_Steps.Clear();
            Application.Exit();
         }
      }

      /// <summary>The open wizard window, or null.</summary>
      public static UpdateWizardForm Wizard
      {
         get { return Application.OpenForms.OfType<UpdateWizardForm>().FirstOrDefault(f => f.Visible); }
      }

      /// <summary>A step that waits until the wizard is open and shows the page with that index.</summary>
      public static Func<bool> WaitForPage(int index)
      {
         return () => null != Wizard && index == (int) Field(Wizard, "m_CurrentPageIndex");
      }

      /// <summary>A step that waits until that many message boxes were answered and closed.</summary>
      public static Func<bool> WaitForMessages(int count)
      {
         return () => count == s_Current.Messages.Count
                      && !Application.OpenForms.Cast<Form>().Any(f => "MessageBoxForm" == f.GetType().Name && f.Visible);
      }

      /// <summary>A step that clicks one of the wizard's buttons (m_btnBack, m_btnNext, m_btnCancel).
      /// The click is posted to the message loop, so that a message box it opens is answered by
      /// later ticks while this one has returned.</summary>
      public static Func<bool> Click(string button)
      {
         return () => { Wizard.BeginInvoke(new MethodInvoker(Control<Button>(Wizard, button).PerformClick)); return true; };
      }

      /// <summary>A step that runs an action once.</summary>
      public static Func<bool> Do(Action action)
      {
         return () => { action(); return true; };
      }

      /// <summary>Reads a field of the program's own, private ones included.</summary>
      public static object Field(object owner, string name)
      {
         for( Type type = owner.GetType(); null != type; type = type.BaseType )
         {
            FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if( null != field )
            {
               return field.GetValue(owner);
            }
         }
         throw new MissingFieldException(owner.GetType().Name, name);
      }

      public static T Control<T>(object owner, string name) where T : Control
      {
         return (T) Field(owner, name);
      }

      /// <summary>One of the wizard's resource strings.</summary>
      public static string Text(string resources, string name)
      {
         return new ResourceManager("UpdatePackage.Properties." + resources, typeof(UpdateWizardForm).Assembly).GetString(name);
      }

      /// <summary>Writes an installation into folder: the executable with that file version, an
      /// older copy of a file the update brings, and a file in a subfolder.</summary>
      public static void MakeInstallation(string folder, string version)
      {
         Directory.CreateDirectory(Path.Combine(folder, "lib"));
         File.WriteAllText(Path.Combine(folder, "NcFbVirt.exe"), "old");
         File.WriteAllText(Path.Combine(folder, "lib", "old.dll"), "old");
         CompilerParameters parameters = new CompilerParameters();
         parameters.GenerateExecutable = true;
         parameters.OutputAssembly = Path.Combine(folder, "CaldeTec.exe");
         CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters,
            "[assembly: System.Reflection.AssemblyVersion(\"" + version + "\")]" +
            "[assembly: System.Reflection.AssemblyFileVersion(\"" + version + "\")]" +
            "class C { static void Main() {} }");
         Assert.IsFalse(results.Errors.HasErrors, "the sample executable did not compile");
      }
   }
}
