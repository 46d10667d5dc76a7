/*
 * Shows a small Windows Forms dialog that lists demos and rendering backends, and turns the chosen
 * pair into a running demo. StartDemo maps a backend name to a render system assembly path and a
 * demo name to a DemoBase subclass; Program also calls it. Clicking Ok builds and runs the demo
 * inside the click handler and then disposes it. Cancel ends the process.
 */
using System;
using System.Windows.Forms;
using Facilis;
using System.IO;
using Facilis.Graphics;

namespace Facilis.Graphics.Engine.Demos
{
	public class DemoSelector
	{
		private Form _form = null;
		private ListBox _deviceList = null;
		private ListBox _demoList = null;
		private Button _okButton = null;
		private Button _cancelButton = null;

		public DemoSelector()
		{
			_form = new Form();
			_form.Text = "Select Demo";
			_deviceList = new ListBox();
			_deviceList.Location = new System.Drawing.Point( 10, 200 );
			_deviceList.Size = new System.Drawing.Size( 150, 50 );
			_deviceList.Items.Add( "OpenGL" );
			// Direct3D9 is offered only on Windows, and OpenGL is always added first, so index 0
			// is a valid default.
			if ( Platform.Name == PlatformName.Windows )
				_deviceList.Items.Add( "Direct3D9" );
			_deviceList.SelectedIndex = 0;
			_form.Controls.Add( _deviceList );
			_demoList = new ListBox();
			_demoList.Location = new System.Drawing.Point( 10, 10 );
			_demoList.Size = new System.Drawing.Size( 150, 180 );
			_demoList.Items.Add( "Models" );
			_demoList.Items.Add( "Actors" );
			_demoList.Items.Add( "Particles" );
			_demoList.SelectedIndex = 0;
			_form.Controls.Add( _demoList );
			_okButton = new Button();
			_okButton.Text = "Ok";
			_okButton.Location = new System.Drawing.Point( 170, 10 );
			_okButton.Click += new System.EventHandler( OKButton_Click );
			_form.Controls.Add( _okButton );

			_cancelButton = new Button();
			_cancelButton.Text = "Cancel";
			_cancelButton.Location = new System.Drawing.Point( 170, 40 );
			_cancelButton.Click += new System.EventHandler( CancelButton_Click );
			_form.Controls.Add( _cancelButton );
		}

		private void OKButton_Click( object sender, EventArgs e )
		{
			DemoBase demoBase = StartDemo( (String)_deviceList.SelectedItem, (String)_demoList.SelectedItem );
			demoBase.Start();
			demoBase.Dispose();
		}

		/// <summary>
		/// Logs and returns null when either name is unrecognised; both switches compare exact,
		/// case-sensitive strings.
		/// </summary>
		public static DemoBase StartDemo( string renderSystem, string demoName )
		{
			string renderSystemAssemblyName = "";
			switch ( renderSystem )
			{
				case "OpenGL":
					renderSystemAssemblyName = "Facilis.Graphics.OpenGL.dll";
					break;
				case "Direct3D9":
					// Uses the assembly from the working directory if it is there, and otherwise a
					// path into the Debug build output three levels up.
					if ( File.Exists( Environment.CurrentDirectory + "\\Facilis.Graphics.ManagedDirect3D9.dll" ) )
						renderSystemAssemblyName = "Facilis.Graphics.ManagedDirect3D9.dll";
					else
						renderSystemAssemblyName = "..\\..\\..\\Facilis.Graphics.ManagedDirect3D9\\bin\\Debug\\Facilis.Graphics.ManagedDirect3D9.dll";
					break;
				// The form's list does not offer this name; Program passes it when Xna is chosen
				// on Windows.
				case "Xna Framework":
					if ( File.Exists( Environment.CurrentDirectory + "\\Facilis.Graphics.Xna.dll" ) )
						renderSystemAssemblyName = "Facilis.Graphics.Xna.dll";
					else
						renderSystemAssemblyName = "..\\..\\..\\Facilis.Graphics.Xna\\bin\\Debug\\Facilis.Graphics.Xna.dll";
					break;
				default:
					Singleton<Logger>.Instance.Write( "Unrecognized RenderSystem selected in the demo selection window." );
					return null;
			}

			DemoBase demoBase = null;
			switch ( demoName )
			{
				case "Models":
					demoBase = new Models( renderSystemAssemblyName );
					break;
				case "Skeletons":
					demoBase = new Skeletons( renderSystemAssemblyName );
					break;
				case "Actors":
					demoBase = new Actors( renderSystemAssemblyName );
					break;
				case "Particles":
					demoBase = new Particles( renderSystemAssemblyName );
					break;
				default:
					Singleton<Logger>.Instance.Write( "Unrecognized demo selected in the demo selection window." );
					return null;
			}
			return demoBase;
		}

		private void CancelButton_Click( object sender, EventArgs e )
		{
			Environment.Exit( 0 );
		}

		public void Start()
		{
			_form.Show();
			// Pumps window messages by hand until the form is gone, so Start returns only then; a
			// demo started by an Ok click runs entirely inside this loop.
			while ( _form.Created )
				Application.DoEvents();
		}
	}
}
