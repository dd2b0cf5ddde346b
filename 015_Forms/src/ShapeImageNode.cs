	internal partial class ShapeImageNode : __ncd732e30c2847c0f60b4fec9.ᜀ
	{
		internal ShapeImageNode(__nf0093e964d84d8c3439408e4 A_0) : base(A_0)
		{
		}

		/// <summary>
		/// Allocates a blank target the same size as the current thumbnail, for DrawImage to paint
		/// into.
		/// </summary>
		internal override void CreateBitmap(bool A_0)
		{
			if (A_0)
			{
				System.Drawing.Bitmap
					by = this.ImageOwner().Thumbnail();
				this.bitmap = new System.Drawing.Bitmap(by.Width, by.Height);
				this.graphics = System.Drawing.Graphics.FromImage(this.bitmap);
			}
		}

		internal override void DrawImage(ColorRect A_0, ColorRect A_1)
		{
			// Rectangles are shifted by the origin of ᜈ() so the coordinates become relative to
			// the thumbnail bitmap.
			A_1.ᜀ(A_1.ᜀ() - this.ᜈ().ᜇ());
			A_1.ᜁ(A_1.ᜁ() - this.ᜈ().ᜈ());
			A_0.ᜀ(A_0.ᜀ() - this.ᜈ().ᜇ());
			A_0.ᜁ(A_0.ᜁ() - this.ᜈ().ᜈ());
			this.graphics.DrawImage(this.ImageOwner().Thumbnail(), RegionHelper.ᜀ(A_0), RegionHelper.ᜀ(A_1), System.Drawing.GraphicsUnit.Pixel);
		}

		internal override System.Threading.Tasks.Task RenderAsync(GotoTarget A_0, IFormatRun.ᜁ A_1)
		{
			// The graphics object is disposed before the bitmap is handed over, so drawing is
			// finished when it becomes the new thumbnail.
			if (this.graphics != null)
			{
				this.graphics.Dispose();
				this.graphics = null;
			}
			if (this.bitmap != null)
			{
				this.ImageOwner().SetThumbnail(this.bitmap);
				this.bitmap = null;
			}
			this.ImageOwner().RenderAll(A_0);
			if (this.ᜉ())
			{
				A_1.ᜀ(true);
				this.ᜀ(ᝈ.ᜃ);
			}
			this.ᜄ().ᜂ(true);
			return TaskHelper.ᜀ;
		}

		internal override System.Threading.Tasks.Task ApplyCachedImage(GotoTarget A_0)
		{
			this.ImageOwner().RenderDefault(A_0);
			return TaskHelper.ᜀ;
		}

		private ShapeImageOwner ImageOwner()
		{
			return (ShapeImageOwner)this.ᜈ();
		}
	}
