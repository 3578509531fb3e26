/*
 * Turns the callback-based calls of LECLibraryFacade (unlock, lock, compartment and drawer status,
 * drawer info, LEDs) into awaitable Tasks with a time limit. Each method sets the handle's address
 * and type, then creates a TaskCompletionSource that a native callback completes. It then calls
 * the library and races the resulting task against Task.Delay. Errors reach callers only through
 * LogMessage. Unlock, lock and LED calls report failure as false or null, while the status and
 * info calls throw on timeout.
 */
using System;
using System.Threading.Tasks;

namespace TorvaNia.VendingMachines.Adapters.Lista2023
{
	internal class Lista2023Actions
	{
		/// <summary>
		/// Receives the text and an error flag: LogError passes true, LogInfo false. When it is
		/// unassigned, messages are dropped.
		/// </summary>
		public Action<string, bool> LogMessage;

		/// <summary>
		/// Each delegate passed to the native library is stored in a field, which keeps it
		/// reachable while the library may still call it back. Each new call of the same kind
		/// overwrites the stored delegate.
		/// </summary>
		LECLibraryFacade.LECBackplaneStatusCallbackType _statusCallbackDrawer;
		LECLibraryFacade.LECBackplaneInfoCallbackType _infoCallbackDrawer;
		LECLibraryFacade.LECCompartmentStatusCallbackType _statusCallbackCompartment;
		LECLibraryFacade.LECSetResponseCallbackType _lockCallback;
		LECLibraryFacade.LECSetResponseCallbackType _unlockCallback;
		LECLibraryFacade.LECSetResponseCallbackType _ledCallback;

		/// <summary>
		/// Returns true only when both the call's return code and the callback code are 0. It
		/// returns false on either failure or after 5000 ms.
		/// </summary>
		public async Task<bool> UnlockEntityAsync(LECLibraryFacade.LECEntityHandle handle, int drawer, int compartment = 0) 
		{
			var timeout = 5000;
			// The lambda returns the TaskCompletionSource's task, so Task.Run unwraps it and the
			// outer task finishes only when the callback or the error path sets a result.
			var task = Task.Run(() =>
				{
					var h = handle;
					// Compartment 0 addresses the whole drawer as node drawer on network 0 with
					// type 2. Any other compartment uses network drawer, node compartment and type
					// 4.
					if (compartment == 0)
					{
						h.lecIdentifier = toAddress(compartment, drawer);
						h.type = 2u;
					}
					else
					{
						h.lecIdentifier = toAddress(drawer, compartment);
						h.type = 4u;
					}

					var t = new TaskCompletionSource<bool>();

					// TrySetResult lets whichever of the callback or the return-code check comes
					// first decide the result, and the later one is ignored.
					_unlockCallback = (context, code) =>
					{
						if (code != 0)
							LogError($"Unlock failed for drawer/comp {drawer}/{compartment} with code '{code}'");
						t.TrySetResult(code == 0);
					};

					var r = LECLibraryFacade.LECUnlock(ref h, IntPtr.Zero, _unlockCallback);
					// A nonzero return code means the callback may never come, so the result is
					// set to false here instead of waiting for the timeout.
					if (r != 0)
					{
						LogError($"Call Unlock for drawer/comp {drawer}/{compartment} with result '{r}'");
						t.TrySetResult(false);
					}

					return t.Task;
				});

			// When the delay wins, the pending task is left running and its late result is
			// discarded.
			if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
			{
				return task.Result;
			}

			LogError($"Unlock operation for drawer/comp {drawer}/{compartment} timed out forced after {timeout}ms");
			return false;
		}

		/// <summary>
		/// Follows the same addressing, callback and timeout steps as UnlockEntityAsync but calls
		/// LECLock.
		/// </summary>
		public async Task<bool> LockEntityAsync(LECLibraryFacade.LECEntityHandle handle, int drawer, int compartment = 0)
		{
			var timeout = 5000;
			var task = Task.Run(() =>
				{
					var h = handle;
					if (compartment == 0)
					{
						h.lecIdentifier = toAddress(compartment, drawer);
						h.type = 2u;
					}
					else
					{
						h.lecIdentifier = toAddress(drawer, compartment);
						h.type = 4u;
					}
					var t = new TaskCompletionSource<bool>();

					_lockCallback = (context, code) =>
					{
						if (code != 0)
							LogError($"Lock failed for drawer/comp {drawer}/{compartment} with code '{code}'");
						t.TrySetResult(code == 0);
					};

					var r = LECLibraryFacade.LECLock(ref h, IntPtr.Zero, _lockCallback);
					if (r != 0)
					{
						LogError($"Call Lock for drawer/comp {drawer}/{compartment} with result {r}");
						t.TrySetResult(false);
					}

					return t.Task;
				});

			if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
			{
				return task.Result;
			}

			LogError($"Lock operation for drawer/comp {drawer}/{compartment} timed out forced after {timeout}ms");
			return false;
		}

		/// <summary>
		/// Yields null when the library or callback reports a nonzero code. It throws after 10000
		/// ms without an answer.
		/// </summary>
		public async Task<Models.CompartmentStatus> GetCompartmentStatusAsync(LECLibraryFacade.LECEntityHandle handle, int drawer, int compartment)
		{
			var timeout = 10000;
			var task = Task.Run(() =>
				{
					var h = handle;
					h.lecIdentifier = toAddress(drawer, compartment);
					h.type = 4u;

					var t = new TaskCompletionSource<Models.CompartmentStatus>();

					_statusCallbackCompartment = (context, code, status) =>
					{
						if (code != 0)
						{
							LogError($"GetCompartmentStatus for drawer/compartment {drawer}/{compartment} failed with code {code}");
							t.TrySetResult(null);
							return;
						}
						// Copies the native status fields into the model one by one, with
						// magnetVoltage becoming Voltage.
						t.TrySetResult(new Models.CompartmentStatus
						{
							IsLocked = status.isLocked,
							IsOpen = status.isOpen,
							UsageCount = status.usageCount,
							ButtonError = status.buttonError,
							Intrusion = status.intrusion,
							MagnetError = status.magnetError,
							MagnetOn = status.magnetOn,
							Voltage = status.magnetVoltage
						});
					};


					var r = LECLibraryFacade.LECGetCompartmentStatus(ref h, IntPtr.Zero, _statusCallbackCompartment);
					if (r != 0)
					{
						LogError($"GetCompartmentStatus failed for drawer/compartment {drawer}/{compartment} with result {r}");
						t.TrySetResult(null);
					}

					return t.Task;
				});

			if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
			{
				return task.Result;
			}

			throw new Exception($"GetCompartmentStatus for drawer/compartment {drawer}/{compartment} timeout after {timeout}ms!");
		}

		/// <summary>
		/// Drawer-level status: the address is the drawer number itself, because network 0 adds
		/// nothing.
		/// </summary>
		public async Task<Models.BackplaneStatus> GetBackplaneStatusAsync(LECLibraryFacade.LECEntityHandle handle, int drawer)
		{
			var timeout = 10000;
			var task = Task.Run(() =>
				{
					var h = handle;
					h.lecIdentifier = toAddress(0, drawer);
					h.type = 2u;

					var t = new TaskCompletionSource<Models.BackplaneStatus>();

					_statusCallbackDrawer = (context, code, status) =>
					{
						if (code != 0)
						{
							LogError($"GetBackplaneStatus for drawer '{drawer}' failed with code {code}");
							t.TrySetResult(null);
							return;
						}
						t.TrySetResult(new Models.BackplaneStatus
						{
							IsLocked = status.isLocked,
							IsOpen = status.isOpen,
							UsageCount = status.usageCount
						});
					};

					var r = LECLibraryFacade.LECGetBackplaneStatus(ref h, IntPtr.Zero, _statusCallbackDrawer);
					if (r != 0)
					{
						LogError($"GetBackplaneStatus failed for drawer '{drawer}' with result {r}");
						t.TrySetResult(null);
					}

					return t.Task;
				});

			if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
			{
				return task.Result;
			}

			throw new Exception($"GetBackplaneStatus for drawer '{drawer}' timeout after {timeout}ms!");
		}

		/// <summary>
		/// Returns the drawer's LED range (first LED and count) from the library, or null on a
		/// nonzero code.
		/// </summary>
		public async Task<Models.BackplaneInfo> GetBackplaneInfoAsync(LECLibraryFacade.LECEntityHandle handle, int drawer)
		{
			var timeout = 10000;
			var task = Task.Run(() =>
				{
					var h = handle;
					h.lecIdentifier = toAddress(0, drawer);
					h.type = 2u;

					var t = new TaskCompletionSource<Models.BackplaneInfo>();

					_infoCallbackDrawer = (context, code, info) =>
					{
						if (code != 0)
						{
							LogError($"GetBackplaneInfo callback for drawer '{drawer}' failed with code {code}");
							t.TrySetResult(null);
							return;
						}
						t.TrySetResult(new Models.BackplaneInfo
						{
							Led1 = info.led1,
							Leds = info.leds,
						});
					};
					var r = LECLibraryFacade.LECGetBackplaneInfo(ref h, IntPtr.Zero, _infoCallbackDrawer);
					if (r != 0)
					{
						LogError($"GetBackplaneInfo failed for drawer '{drawer}' with result {r}");
						t.TrySetResult(null);
					}

					return t.Task;
				});

			if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
			{
				return task.Result;
			}

			throw new Exception($"GetBackplaneInfo for drawer '{drawer}' timeout after {timeout}ms!");
		}

		/// <summary>
		/// Needs Leds and Led1 from drawerInfo, which GetBackplaneInfoAsync can supply. Without
		/// them it returns false at once, and it also returns false on a failed call or after 5000
		/// ms.
		/// </summary>
		public async Task<bool> SetLEDAsync(LECLibraryFacade.LECEntityHandle handle, DrawerInfo drawerInfo, byte side, uint colour1, byte time1, uint colour2, byte time2)
		{
			if (drawerInfo == null || drawerInfo.Leds == null || drawerInfo.Led1 == null)
			{
				LogError($"Set LED failed for drawer {drawerInfo?.Id} - no LED settings available");
				return false;
			}

			var timeout = 5000;
			var task = Task.Run(() =>
				{
					var h = handle;
					h.lecIdentifier = toAddress(0, (int)drawerInfo.Id);
					h.type = 2u;
					var leds = new byte[(int)drawerInfo.Leds];
					// Lists consecutive LED indices from Led1 and wraps at 256. For example, Led1
					// 254 and Leds 3 give 254, 255, 0.
					for (var x = (byte)0; x<drawerInfo.Leds; x++)
						leds[x] = (byte)((drawerInfo.Led1 + x) % 256);
					// Pinning keeps the array at a fixed address so the pointer passed to
					// LECSetLEDs stays valid during the call.
					var ledsHandle = System.Runtime.InteropServices.GCHandle.Alloc(leds, System.Runtime.InteropServices.GCHandleType.Pinned);
					var p = ledsHandle.AddrOfPinnedObject();

					var t = new TaskCompletionSource<bool>();

					var r = LECLibraryFacade.LECSetLEDs(ref h, p, drawerInfo.Leds.Value, (LECLibraryFacade.Side)side, new LECLibraryFacade.ColourSpec(colour1), time1, new LECLibraryFacade.ColourSpec(colour2), time2, new IntPtr(5), _ledCallback = new LECLibraryFacade.LECSetResponseCallbackType((context, code) =>
					{
						if (code != 0)
							LogError($"Set LED failed for drawer {drawerInfo.Id} with code '{code}'");
						t.TrySetResult(code == 0);
					}));
					// The pin is released as soon as LECSetLEDs returns, whatever its return code.
					ledsHandle.Free();
					if (r != 0)
					{
						LogError($"Set LED failed for drawer {drawerInfo.Id} with result {r}");
						t.TrySetResult(false);
					}
					return t.Task;
				});

			if (await Task.WhenAny(task, Task.Delay(timeout)) == task)
			{
				return task.Result;
			}

			LogError($"Set LED operation for drawer {drawerInfo.Id} timed out forced after {timeout}ms");
			return false;
		}

		/// <summary>
		/// Packs network into the bits above the low 7 and adds node. For example, toAddress(3, 5)
		/// is 3×128+5 = 389.
		/// </summary>
		static uint toAddress(int network, int node) => (uint)((network << 7) + node);

		internal void LogError(string message)
		{
			LogMessage?.Invoke(message, true);
		}

		internal void LogInfo(string message)
		{
			LogMessage?.Invoke(message, false);
		}
	}
}
