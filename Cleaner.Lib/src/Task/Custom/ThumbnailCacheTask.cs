/*
 * Measures and empties the Windows thumbnail cache through the IEmptyVolumeCache COM interface.
 * Analyze calls Clear(false) to get the cache size and yields a result only when it is positive.
 * Executing that result calls Clear(true), which measures again and then purges. Clear runs the
 * COM work on its own STA thread and blocks until it finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Cleaner.Lib.Helper;

namespace Cleaner.Lib.Task.Custom
{
	public class ThumbnailCacheTaskResult : TaskResult
	{
		public override void Execute()
		{
			ServiceLocator.Log.Debug("Emptying thumbnail cache.");
			ThumbnailCacheTask.Clear(true);
		}
	}

	public class ThumbnailCacheTask : ICustomTask
	{
		const string thumbnailCacheKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\VolumeCaches\Thumbnail Cache";
		const int KEY_READ = 0x20019;

		public static long Clear(bool purge)
		{
			long spaceUsed = 0;
			
			// We have to run the ThumbnailCache code in a thread because except for STA threads Windows will not
			// deliver COM calls behind the scenes
			var t = new System.Threading.Thread(() => { spaceUsed = ClearThumbnailCache(purge); });
			t.SetApartmentState(System.Threading.ApartmentState.STA);
			t.Start();
			// Join makes Clear synchronous; spaceUsed, written by the thread's lambda, is read
			// only after the thread ends.
			t.Join();

			return spaceUsed;
		}

		/// <summary>
		/// Opens the cache's HKLM key and initializes the cache on the system drive root. Then it
		/// asks for the space used and purges only when purge is true and that space is nonzero.
		/// Errors are logged, not thrown. The return is whatever GetSpaceUsed reported, or 0 if
		/// that step was not reached.
		/// </summary>
		static long ClearThumbnailCache(bool purge)
		{
			long space = 0;
			// Stays zero unless RegOpenKeyEx succeeds, which lets the finally block tell whether
			// the key must be closed.
			IntPtr handle = IntPtr.Zero;
			
			try
			{
				IEmptyVolumeCache cache = (IEmptyVolumeCache)new ThumbnailCache();
				int result = RegistryHelper.RegOpenKeyEx(RegistryHelper.HKEY_LOCAL_MACHINE, thumbnailCacheKey, 0, KEY_READ, out handle);
				
				if (result == 0)
				{
					string displayName, description;
					EmptyVolumeCacheFlags flags = 0;
					result = cache.Initialize(handle, Path.GetPathRoot(KnownFolder.GetKnownFolder("System")), out displayName, out description, ref flags);
					
					if (result == 0)
					{
						var callBack = new EmptyVolumeCacheCallBack();
						result = cache.GetSpaceUsed(out space, callBack);
						// A zero size skips the purge even when purge is requested.
						if ((result == 0) && (space != 0))
						{
							if (purge)
							{
								result = cache.Purge(-1, callBack);
								if (result != 0)
								{
									ServiceLocator.Log.Debug("IEmptyVolumeCache.Purge failed with error {0:x}.", result);
								}
							}
						}
						else if (result != 0)
						{
							ServiceLocator.Log.Debug("IEmptyVolumeCache.GetSpaceUsed failed with error {0:x}.", result);
						}
					}
					else
					{
						ServiceLocator.Log.Debug("IEmptyVolumeCache.Initialize failed with error {0:x}.", result);
					}
				}
				else
				{
					ServiceLocator.Log.Debug(@"Cannot open HKLM\{0}. Error {1:x}.", thumbnailCacheKey, result);
				}
			}
			catch (Exception ex)
			{
				ServiceLocator.Log.Debug("Error emptying thumbnail cache: {0}.", ex);
			}
			finally
			{
				if (handle != IntPtr.Zero)
				{
					// Closing here covers every path, including COM exceptions after the key was
					// opened.
					RegistryHelper.RegCloseKey(handle);
				}
			}

			return space;
		}
		public IEnumerable<TaskResult> Analyze(Task task)
		{
			ServiceLocator.Log.Debug("Analyzing thumbnail cache.");

			long space = Clear(false);

			ServiceLocator.Log.Debug("Thumbnail cache is {0}.", Specs.FormatSize((ulong)space));

			// A failed or empty measurement returns 0, so no result is yielded.
			if (space > 0)
			{
				yield return new ThumbnailCacheTaskResult
				             	{
				             		Task = task,
				             		Size = space
				             	};
			}
			
		}
	}
}
