	internal partial class ShapeImageNode : __ncd732e30c2847c0f60b4fec9.ᜀ
	{
		/// <summary>
		/// The owner is passed to the base class; this class keeps only the working bitmap and
		/// graphics that CreateBitmap allocates.
		/// </summary>
		internal ShapeImageNode(__nf0093e964d84d8c3439408e4 owner) : base(owner)
		{
		}

		/// <summary>
		/// Does nothing when allocate is false. Otherwise it makes a blank bitmap the same size as
		/// the owner's current Thumbnail, plus a Graphics that draws onto it, and DrawImage then
		/// paints into that bitmap.
		/// </summary>
		internal override void CreateBitmap(bool allocate)
		{
			if (allocate)
			{
				System.Drawing.Bitmap
					by = this.ImageOwner().Thumbnail;
				this.bitmap = new System.Drawing.Bitmap(by.Width, by.Height);
				this.graphics = System.Drawing.Graphics.FromImage(this.bitmap);
			}
		}

		/// <summary>
		/// Subtracts the same two ᜈ() values from both rectangles so source and destination shift
		/// together, then copies that pixel region of the Thumbnail. It needs CreateBitmap(true) to
		/// have run first, because graphics is otherwise null.
		/// </summary>
		internal override void DrawImage(ColorRect destination, ColorRect source)
		{
			source.ᜀ(source.ᜀ() - this.ᜈ().ᜇ());
			source.ᜁ(source.ᜁ() - this.ᜈ().ᜈ());
			destination.ᜀ(destination.ᜀ() - this.ᜈ().ᜇ());
			destination.ᜁ(destination.ᜁ() - this.ᜈ().ᜈ());
			this.graphics.DrawImage(this.ImageOwner().Thumbnail, RegionHelper.ᜀ(destination), RegionHelper.ᜀ(source), System.Drawing.GraphicsUnit.Pixel);
		}

		internal override System.Threading.Tasks.Task RenderAsync(GotoTarget target, IFormatRun.ᜁ state)
		{
			// The Graphics is disposed before its bitmap is handed to the owner, so no drawing
			// remains pending on the bitmap when it becomes the thumbnail.
			if (this.graphics != null)
			{
				this.graphics.Dispose();
				this.graphics = null;
			}
			if (this.bitmap != null)
			{
				this.ImageOwner().SetThumbnail(this.bitmap);
				// The bitmap reference is cleared after the handoff so that a later RenderAsync
				// call does not reassign it.
				this.bitmap = null;
			}
			this.ImageOwner().RenderAll(target);
			if (this.ᜉ())
			{
				state.ᜀ(true);
				this.ᜀ(ᝈ.ᜃ);
			}
			this.ᜄ().ᜂ(true);
			// The method finishes synchronously and returns the shared TaskHelper.ᜀ task.
			return TaskHelper.ᜀ;
		}

		internal override System.Threading.Tasks.Task ApplyCachedImage(GotoTarget target)
		{
			this.ImageOwner().RenderDefault(target);
			return TaskHelper.ᜀ;
		}

		private ShapeImageOwner ImageOwner()
		{
			return (ShapeImageOwner)this.ᜈ();
		}
	}
