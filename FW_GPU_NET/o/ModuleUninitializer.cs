/*
 * Keeps a process-wide stack of EventHandlers that run when the current AppDomain unloads or the
 * process exits. The static constructor creates the lock and the single instance, and the
 * instance's constructor subscribes SingletonDomainUnload to both events. AddHandler pushes
 * handlers under the lock, and the unload handler invokes them under the same lock, most recently
 * added first.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;
namespace o
{
	internal class ModuleUninitializer : Stack
	{
		private static object @lock;
		[SecurityCritical]
		internal static ModuleUninitializer _ModuleUninitializer;
		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool flag = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref flag);
				// Prepares the handler ahead of time so it can run in a constrained region at
				// unload.
				RuntimeHelpers.PrepareDelegate(handler);
				base.Push(handler);
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}
		[SecurityCritical]
		static ModuleUninitializer()
		{
			// The lock is assigned here, before any AddHandler call can use it.
			ModuleUninitializer.@lock = new object();
			ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
		}
		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler value = new EventHandler(this.SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
		}
		[PrePrepareMethod, SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool flag = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref flag);
				IEnumerator enumerator = base.GetEnumerator();
				try
				{
					// Stack enumeration yields the most recently pushed handler first. An
					// exception from a handler stops the remaining ones, but the finally blocks
					// still release the lock.
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}
	}
}
